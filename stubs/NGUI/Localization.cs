// Stand-in for NGUI (Tasharen): localization from the language text file in Resources ("key = value" lines), and NGUITools.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
    private static Localization m_instance;
    private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
    private string m_language;

    public static Localization instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Localization();
            }
            if (m_instance.m_language == null)
            {
                m_instance.currentLanguage = "English";
            }
            return m_instance;
        }
    }

    public string currentLanguage
    {
        get { return m_language; }
        set
        {
            TextAsset file = Resources.Load(value) as TextAsset;
            if (file == null)
            {
                return;
            }
            m_language = value;
            m_values.Clear();
            foreach (string line in file.text.Split('\n'))
            {
                int equal = line.IndexOf('=');
                if (equal > 0 && !line.StartsWith("//"))
                {
                    m_values[line.Substring(0, equal).Trim()] = line.Substring(equal + 1).Trim().Replace("\\n", "\n");
                }
            }
            foreach (UILocalize localize in Object.FindObjectsOfType(typeof(UILocalize)))
            {
                localize.Localize();
            }
        }
    }

    public static string Localize(string p_key)
    {
        string value;
        return p_key != null && instance.m_values.TryGetValue(p_key, out value) ? value : p_key;
    }
}

public class UILocalize : MonoBehaviour
{
    void Start()
    {
        Localize();
    }

    public void Localize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = Localization.Localize(label.text);
        }
    }
}

public static class NGUITools
{
    /// <summary>
    /// A plain field here that is never saved. NGUI keeps this volume in PlayerPrefs.
    /// </summary>
    public static float soundVolume = 1f;
}
