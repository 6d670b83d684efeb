// Stand-in for NGUI (Tasharen): widgets (labels, sprites with their atlas) and the sprite animation.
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
}

// No atlas here holds the frames to flip through.
public class UISpriteAnimation : MonoBehaviour
{
    public void Reset()
    {
    }
}
