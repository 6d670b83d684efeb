using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds scene objects as the scene files held them: named nodes, NGUI labels, sprites and buttons, the UI root
/// with its camera, and the popup managers. Art is left blank.
/// </summary>
public static class Ui
{
    public const int UILayer = 5;

    public static GameObject Node(string p_name, Transform p_parent = null, bool p_active = true)
    {
        GameObject go = new GameObject(p_name);
        // A null parent leaves the node at the scene root.
        go.transform.parent = p_parent;
        // On an inactive node, added components do not get Awake until the node is activated.
        go.SetActive(p_active);
        return go;
    }

    public static T Add<T>(string p_name, Transform p_parent = null) where T : Component
    {
        return Node(p_name, p_parent).AddComponent<T>();
    }

    public static UILabel Label(string p_name, Transform p_parent, string p_text = "", bool p_localize = false)
    {
        UILabel label = Add<UILabel>(p_name, p_parent);
        label.text = p_text;
        if (p_localize)
        {
            label.gameObject.AddComponent<UILocalize>();
        }
        return label;
    }

    public static UISprite Sprite(string p_name, Transform p_parent, string p_sprite)
    {
        return Sprite(Node(p_name, p_parent), p_sprite);
    }

    public static UISprite Sprite(GameObject p_object, string p_sprite)
    {
        UISprite sprite = p_object.AddComponent<UISprite>();
        sprite.spriteName = p_sprite;
        return sprite;
    }

    /// <summary>An NGUI button: its collider takes the click, its UIButtonMessage calls p_function on p_target.</summary>
    public static GameObject Button(string p_name, Transform p_parent, GameObject p_target, string p_function)
    {
        GameObject button = Node(p_name, p_parent);
        // The button shares the root camera's layer.
        button.layer = UILayer;
        button.AddComponent<BoxCollider>();
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = p_target;
        message.functionName = p_function;
        return button;
    }

    /// <summary>The UI root: NGUI's camera, parent of the screen's widgets.</summary>
    public static Transform Root()
    {
        GameObject root = Node("UIRoot");
        root.layer = UILayer;
        Camera camera = root.AddComponent<Camera>();
        camera.orthographic = true;
        root.AddComponent<UICamera>();
        return root.transform;
    }

    /// <summary>WindowsManager and PopupManager with the popups of p_types, loaded from Resources "Popups/TYPE".</summary>
    public static PopupManager Popups(Transform p_root, params PopupManager.PopupType[] p_types)
    {
        GameObject go = Node("Popups", p_root);
        WindowsManager windows = go.AddComponent<WindowsManager>();
        windows.UIRootPanel = p_root;
        // The popup background becomes a template outside the root.
        windows.Background = Host.MakePrefab(Node("PopupBackground"));
        PopupManager popups = go.AddComponent<PopupManager>();
        popups.PopupConfigs = new PopupManager.PopupConfig[p_types.Length];
        for (int i = 0; i < p_types.Length; i++)
        {
            // The path must match the name GameAssets.Register gives each popup.
            popups.PopupConfigs[i] = new PopupManager.PopupConfig { Name = p_types[i].ToString(), Type = p_types[i], Path = "Popups/" + p_types[i] };
        }
        return popups;
    }

    /// <summary>A popup of p_type with no tweens.</summary>
    public static PopupControl Popup(string p_name, PopupManager.PopupType p_type)
    {
        PopupControl control = Add<PopupControl>(p_name);
        control.Type = p_type;
        // Tweens is an empty array, not null.
        control.Tweens = new UITweener[0];
        return control;
    }

    /// <summary>A clip asset (AnimationClip, AudioClip) of p_length seconds: the engine only reads a clip's length, the asset file holds it.</summary>
    public static T Clip<T>(string p_name, float p_length) where T : UnityEngine.Object, new()
    {
        // The clip type needs a public parameterless constructor. Its length goes into the
        // non-public m_length field.
        T clip = new T { name = p_name };
        Set(clip, "m_length", p_length);
        return clip;
    }

    /// <summary>Sets a serialized field by name, as the scene file does.</summary>
    public static void Set(object p_target, string p_field, object p_value)
    {
        // Non-public fields of base classes are not found, so a field must be declared on the
        // target's own type. A missing field or a null target throws a null reference.
        p_target.GetType().GetField(p_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(p_target, p_value);
    }

    /// <summary>A FeedbackDispatcher playing the sound key of each feedback name (the table uses the names as keys).</summary>
    public static FeedbackDispatcher Feedback(GameObject p_object, params string[] p_names)
    {
        FeedbackDispatcher feedback = p_object.AddComponent<FeedbackDispatcher>();
        feedback.Feedbacks = new FeedbackDispatcher.FeedbackItem[p_names.Length];
        for (int i = 0; i < p_names.Length; i++)
        {
            // Each feedback plays the sound key of the same name.
            feedback.Feedbacks[i] = new FeedbackDispatcher.FeedbackItem { Name = p_names[i], SoundKey = p_names[i] };
        }
        return feedback;
    }
}
