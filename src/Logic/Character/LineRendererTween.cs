using UnityEngine;

/// <summary>
/// Draws its LineRenderer from StartPosition, its end moving to EndPosition over Duration seconds.
/// </summary>
public class LineRendererTween : MonoBehaviour
{
    public Vector3 StartPosition;
    public Vector3 EndPosition;
    public float Duration;

    private LineRenderer m_line;
    private float m_time;

    void Start()
    {
        m_line = GetComponent<LineRenderer>();
    }

    void Update()
    {
        m_time += Time.deltaTime;
        m_line.SetPosition(0, StartPosition);
        m_line.SetPosition(1, Vector3.Lerp(StartPosition, EndPosition, Duration > 0 ? m_time / Duration : 1f));
    }
}
