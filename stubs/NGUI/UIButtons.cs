// Stand-in for NGUI (Tasharen): buttons, checkbox and the UI camera; a click arrives as OnClick on the clicked object.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public bool isEnabled
    {
        // Only the collider is switched here. NGUI's button also updates its colour and has a
        // getter.
        set
        {
            if (collider != null)
            {
                collider.enabled = value;
            }
        }
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (enabled && !string.IsNullOrEmpty(functionName))
        {
            (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIButtonScale : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;

    void OnClick()
    {
        if (enabled)
        {
            isChecked = !isChecked;
        }
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera
    {
        get
        {
            UICamera ui = (UICamera)FindObjectOfType(typeof(UICamera));
            return ui != null ? ui.GetComponent<Camera>() : null;
        }
    }

    public static Camera currentCamera
    {
        get { return mainCamera; }
    }
}
