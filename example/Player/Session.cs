/*
 * Turns text commands into play: the constructor resets the static fields of the game's and
 * UILabel's assemblies, then points Host at one synchronized output, the asset folder and the
 * page, opens the profile service, registers scenes and assets and loads the first scene. Each
 * Execute call then parses one command line, feeds Host simulated clicks, taps or keys and steps
 * frames so the game reacts before the next command. Show writes the active objects, popup,
 * characters and clocks to the same output. Bad input is reported as a "cannot ..." line, and quit
 * only sets Quit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Site;
using UnityEngine;

/// <summary>
/// The host's part around the game: the engine reset, the data path, the log, the page and the site's servers,
/// the scenes and assets, the boot scene; then typed commands in place of mouse and keys.
/// Arguments: --logged-in (the page has the player's cookies), --profiles FILE (the profile service keeps its
/// profiles there), --scene NAME (start at that scene instead of the boot scene).
/// </summary>
public class Session
{
    public bool Quit;
    private TextWriter m_output;

    public Session(TextWriter p_output, params string[] p_args)
    {
        // Runs before Host or any game code is touched, so state left by an earlier Session in the
        // same process is gone before this one starts.
        ResetStatics();
        // TextWriter.Synchronized serializes calls through one wrapper; that wrapper is what
        // Host.Log, the page and the profile service all write to.
        m_output = TextWriter.Synchronized(p_output);
        Host.Reset();
        Host.Log = m_output;
        // Throws DirectoryNotFoundException when no src/Assets is found, so the Session is never
        // built without a data path.
        Host.DataPath = FindAssets();
        Page page = new Page(m_output, p_args.Contains("--logged-in"));
        Host.ExternalCall = page.Call;
        // Option returns null when --profiles is absent or is the last argument; that null is
        // passed on as-is.
        ProfileService.Open(page, Option(p_args, "--profiles"), m_output);
        TimePage.Start();
        MenuScenes.Register();
        LevelScenes.Register();
        GameAssets.Register();
        // Scenes are registered above, before this load; --scene replaces the boot scene only when
        // a name follows it.
        Host.LoadScene(Option(p_args, "--scene") ?? MenuScenes.Boot);
    }

    public void Execute(string p_command)
    {
        // A null separator splits on whitespace and empty entries are dropped, so "  click   Play
        // " gives ["click", "Play"]; a blank command gives no words and reaches the empty case.
        string[] words = p_command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                case "click":
                    Click(words[1]);
                    break;
                case "tap":
                    // "tap 2.5 -1" taps the ground point (2.5, 0, -1); "tap NAME" uses that
                    // object's world position; either is projected to the screen through the main
                    // camera.
                    Vector3 point = words.Length > 2 ? new Vector3(Number(words[1]), 0f, Number(words[2])) : Find(words[1]).transform.position;
                    if (Camera.main == null)
                    {
                        throw new InvalidOperationException("no main camera");
                    }
                    Vector3 screen = Camera.main.WorldToScreenPoint(point);
                    // Press and release are given separate steps, so the game sees the button down
                    // in one frame and up in the next.
                    Host.MouseDown(screen);
                    Host.Step();
                    Host.MouseUp(screen);
                    Host.Step();
                    break;
                case "key":
                    // Case is ignored, so "key escape" gives KeyCode.Escape; an unknown name
                    // throws ArgumentException, reported below.
                    Host.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Host.Step();
                    break;
                case "wait":
                    // The 0.001 tolerance keeps float drift from adding a frame: with FrameTime
                    // 0.02, "wait 1" steps 50 frames; "wait 0" steps none.
                    for (float time = 0f; time < Number(words[1]) - 0.001f; time += Host.FrameTime)
                    {
                        Host.Step();
                    }
                    break;
                case "set":
                    // Takes the first component with a public field of that name; First throws
                    // InvalidOperationException when none has it. The value is converted with the
                    // invariant culture, so decimals use ".".
                    Component owner = Find(words[1]).GetComponents<Component>().First(p_component => p_component.GetType().GetField(words[2]) != null);
                    FieldInfo field = owner.GetType().GetField(words[2]);
                    field.SetValue(owner, Convert.ChangeType(words[3], field.FieldType, CultureInfo.InvariantCulture));
                    Host.Step();
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Quit = true;
                    break;
                case "":
                    break;
                default:
                    m_output.WriteLine("commands: click NAME, tap NAME, tap X Z, key KEY, wait SECONDS, set NAME FIELD VALUE, show, quit");
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException || e is InvalidOperationException)
        {
            // Only the four filtered exception types are turned into this line: missing words, bad
            // numbers or key names, missing objects or fields, no camera; any other exception
            // propagates.
            m_output.WriteLine("cannot " + p_command + ": " + e.Message);
        }
    }

    private static float Number(string p_text)
    {
        return float.Parse(p_text, CultureInfo.InvariantCulture);
    }

    private static GameObject Find(string p_name)
    {
        // Inactive objects never match; among active ones with the same name, the last in
        // Host.SceneObjects wins.
        GameObject found = Host.SceneObjects.LastOrDefault(p_go => p_go.name == p_name && p_go.activeInHierarchy);
        if (found == null)
        {
            throw new InvalidOperationException("no active object " + p_name);
        }
        return found;
    }

    private void Click(string p_name)
    {
        GameObject button = Find(p_name);
        // Objects without a collider can still be clicked; a disabled collider refuses the click,
        // matching the filter that Show uses for its button list.
        if (button.collider != null && !button.collider.enabled)
        {
            throw new InvalidOperationException(p_name + " is disabled");
        }
        // DontRequireReceiver lets a click on an object with no OnClick handler pass silently; the
        // step lets the handler's effects run.
        button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Host.Step();
    }

    private void Show()
    {
        m_output.WriteLine("scene: " + Application.loadedLevelName + (Screen.fullScreen ? " (full screen)" : ""));
        GameObject[] live = Host.SceneObjects.Where(p_go => p_go.activeInHierarchy).ToArray();
        m_output.WriteLine("buttons: " + string.Join(", ", live.Where(p_go => (p_go.GetComponent<UIButtonMessage>() != null || p_go.GetComponent<UICheckbox>() != null) && (p_go.collider == null || p_go.collider.enabled)).Select(p_go => p_go.name)));
        foreach (GameObject go in live)
        {
            // The parent's name is prefixed so same-named children under different parents can be
            // told apart.
            string name = (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name;
            UILabel label = go.GetComponent<UILabel>();
            UISprite sprite = go.GetComponent<UISprite>();
            if (label != null && label.enabled && label.alpha > 0f && label.text != "")
            {
                m_output.WriteLine("label " + name + ": " + label.text.Replace("\n", " | "));
            }
            if (sprite != null && sprite.enabled && sprite.alpha > 0f && !string.IsNullOrEmpty(sprite.spriteName))
            {
                // Rotation is reported only when |w| of the local rotation is below 0.9999, that
                // is when the turn exceeds about 1.6 degrees (w = cos(angle/2)).
                m_output.WriteLine("sprite " + name + ": " + sprite.spriteName + (Mathf.Abs(go.transform.localRotation.w) < 0.9999f ? ", turned " + go.transform.localRotation.eulerAngles : ""));
            }
            exSprite world = go.GetComponent<exSprite>();
            // Sprites on a Character or any of its ancestors are skipped; InCharacter walks up the
            // parents, and characters get their own line below.
            if (world != null && !InCharacter(go.transform))
            {
                exSpriteAnimation animation = go.GetComponent<exSpriteAnimation>();
                exSpriteAnimClip clip = animation != null ? animation.animations.Find(p_clip => animation.IsPlaying(p_clip.name)) : null;
                m_output.WriteLine("world sprite " + name + " at " + go.transform.position + (world.isHFlipped ? ", flipped" : "") + (clip != null ? ", playing " + clip.name : ""));
            }
            MeshFilter mesh = go.GetComponent<MeshFilter>();
            if (mesh != null && go.renderer != null)
            {
                m_output.WriteLine("mesh " + name + ": " + mesh.sharedMesh.vertices.Length + " vertices, uv offset " + go.renderer.material.GetTextureOffset("_MainTex"));
            }
            AudioSource sound = go.GetComponent<AudioSource>();
            if (sound != null && sound.clip != null && go.name != "available_audio")
            {
                // A clip that is not playing but has time past 0 is reported paused; otherwise
                // stopped.
                m_output.WriteLine("sound " + go.name + ": " + (sound.isPlaying ? "playing" : sound.time > 0f ? "paused" : "stopped") + ", volume " + sound.volume.ToString("0.0", CultureInfo.InvariantCulture));
            }
        }
        m_output.WriteLine("click sounds: volume " + NGUITools.soundVolume.ToString("0.0", CultureInfo.InvariantCulture));
        WindowsManager windows = (WindowsManager)UnityEngine.Object.FindObjectOfType(typeof(WindowsManager));
        if (windows != null && windows.CurrentWindow != null)
        {
            m_output.WriteLine("popup: " + windows.CurrentWindow.name);
        }
        foreach (Character character in UnityEngine.Object.FindObjectsOfType(typeof(Character)))
        {
            // GetCurrentState is only asked when the character has CurrentStats; otherwise health
            // prints 0 and state "none".
            object state = character.CurrentStats != null ? character.GetCurrentState() : null;
            m_output.WriteLine("character " + character.name + ": health " + (character.CurrentStats != null ? character.CurrentStats.Health : 0f)
                + ", state " + (state != null ? state.GetType().Name : "none") + ", at " + character.transform.position);
        }
        foreach (TimeComponent clock in UnityEngine.Object.FindObjectsOfType(typeof(TimeComponent)))
        {
            m_output.WriteLine("clock " + clock.name + ": " + clock.TimeString + (clock.IsOnline ? " (internet time)" : ""));
        }
    }

    private static bool InCharacter(Transform p_transform)
    {
        return p_transform != null && (p_transform.GetComponent<Character>() != null || InCharacter(p_transform.parent));
    }

    /// <summary>
    /// Returns the word after the flag, e.g. ["--scene", "Menu"] gives "Menu"; null when the flag
    /// is missing or last.
    /// </summary>
    private static string Option(string[] p_args, string p_name)
    {
        int index = Array.IndexOf(p_args, p_name);
        return index >= 0 && index + 1 < p_args.Length ? p_args[index + 1] : null;
    }

    private static string FindAssets()
    {
        // Searches upward from the program's base directory first, then from the current
        // directory, returning the first folder holding src/Assets.
        foreach (string start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(System.IO.Path.Combine(dir.FullName, "src/Assets")))
                {
                    return System.IO.Path.Combine(dir.FullName, "src/Assets");
                }
            }
        }
        throw new DirectoryNotFoundException("src/Assets not found above " + AppDomain.CurrentDomain.BaseDirectory);
    }

    /// <summary>A new Session is a new start of the player: the game's static fields get their first values again.</summary>
    private static void ResetStatics()
    {
        // Open generic types are skipped since their static fields cannot be reached until closed;
        // every class also gets its Singleton<T> closed below, so each singleton instance is
        // cleared too.
        Type[] types = typeof(GameController).Assembly.GetTypes().Concat(typeof(UILabel).Assembly.GetTypes()).Where(p_type => !p_type.ContainsGenericParameters).ToArray();
        foreach (Type type in types.Concat(types.Where(p_type => p_type.IsClass).Select(p_type => typeof(Singleton<>).MakeGenericType(p_type))))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(p_field => !p_field.IsLiteral))
            {
                // Constants are skipped; value types get their default, references null, before
                // the type initializer runs again.
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            if (type.TypeInitializer != null)
            {
                // Rerunning the static constructor restores initialized statics, such as a fresh
                // GameStrings.For.
                type.TypeInitializer.Invoke(null, null);
            }
        }
    }
}
