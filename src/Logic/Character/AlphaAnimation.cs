using UnityEngine;

/// <summary>
/// Waits Delay seconds once active, then fades its object's renderers out over Duration seconds.
/// </summary>
public class AlphaAnimation : MonoBehaviour
{
    public float Delay;
    public float Duration = 1f;

    private float m_time;

    void Update()
    {
        m_time += Time.deltaTime;
        if (m_time < Delay)
        {
            return;
        }

        float alpha = 1f - Mathf.Clamp01((m_time - Delay) / Duration);
        foreach (Renderer part in GetComponentsInChildren<Renderer>())
        {
            Color color = part.material.color;
            color.a = alpha;
            part.material.color = color;
        }
    }
}
