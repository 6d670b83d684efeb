// Stand-in for NGUI (Tasharen): tweens over real (unscaled) time of position and alpha (to 1); the scale and rotation ones only keep time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float m_factor;
    private float m_direction = 1f;
    private float m_lastTime;

    void OnEnable()
    {
        m_lastTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        float delta = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = Time.realtimeSinceStartup;
        m_factor = Mathf.Clamp01(m_factor + (duration > 0f ? delta / duration : 1f) * m_direction);
        Sample(m_factor);
        if (m_factor != (m_direction > 0f ? 1f : 0f))
        {
            return;
        }
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Play(bool p_forward)
    {
        m_direction = p_forward ? 1f : -1f;
        enabled = true;
    }

    public void Reset()
    {
        m_factor = m_direction > 0f ? 0f : 1f;
        Sample(m_factor);
    }

    protected virtual void Sample(float p_factor)
    {
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float p_factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, p_factor);
    }
}

/// <summary>
/// Changes no scale here, unlike NGUI's TweenScale, which lerps the local scale.
/// </summary>
public class TweenScale : UITweener
{
}

public class TweenRotation : UITweener
{
}

public class TweenAlpha : UITweener
{
    public float from = 1f;

    protected override void Sample(float p_factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            // Always fades toward 1 here. NGUI's TweenAlpha has a settable end value.
            widget.alpha = Mathf.Lerp(from, 1f, p_factor);
        }
    }
}
