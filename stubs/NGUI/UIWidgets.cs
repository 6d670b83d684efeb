// Stand-in for NGUI (Tasharen): widgets (labels, sprites with their atlas) and the sprite animation.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;

    public void MakePixelPerfect()
    {
    }
}

public class UIAtlas : MonoBehaviour
{
    public List<string> spriteList = new List<string>();
}

public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;

    private float m_time;

    void Update()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite == null || sprite.atlas == null)
        {
            return;
        }
        List<string> frames = sprite.atlas.spriteList.FindAll(p_name => p_name.StartsWith(namePrefix));
        if (frames.Count == 0)
        {
            return;
        }
        frames.Sort();
        m_time += Time.deltaTime;
        int frame = (int)(m_time * framesPerSecond);
        sprite.spriteName = frames[loop ? frame % frames.Count : Mathf.Min(frame, frames.Count - 1)];
    }

    public void Reset()
    {
        m_time = 0f;
    }
}
