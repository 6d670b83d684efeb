// Stand-in for ex2D (exDev): a 2D sprite with its scale, horizontal flip and render camera.
using UnityEngine;

public class exSprite : MonoBehaviour
{
    public Vector2 scale = new Vector2(1f, 1f);
    public Camera renderCamera;

    public bool isHFlipped
    {
        get { return scale.x < 0f; }
    }

    public void HFlip()
    {
        scale.x = -scale.x;
    }
}
