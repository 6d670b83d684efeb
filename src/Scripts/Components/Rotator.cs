/*
 * Spins its object about Axis at Speed degrees per second, adding to a running angle each frame
 * and applying it to the rotation captured in Start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public Vector3 Axis = Vector3.up;
	public bool AxisIsGlobal = false;
    public float Speed = 360.0f;
	public bool IgnoreTimeScale = false;

	float m_angle = 0;
    Quaternion m_rotation;

	// Use this for initialization
	void Start () 
	{
        Axis = Axis.normalized;

		if (AxisIsGlobal)
			m_rotation = transform.rotation;
		else 
			m_rotation = transform.localRotation;
	}
	
    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
		// Dividing by timeScale cancels the scaling, so at timeScale 0.5 a 0.01 s frame still adds
		// 3.6 degrees at Speed 360; a zero timeScale skips the division.
		if (IgnoreTimeScale && Time.timeScale != 0)
			m_angle += Speed * Time.deltaTime * (1 / Time.timeScale);
		else
			m_angle += Speed * Time.deltaTime;

		// A global axis multiplies the spin on the left, in world space; a local one multiplies on
		// the right, in the object's own frame.
		if (AxisIsGlobal)
			transform.rotation = Quaternion.AngleAxis(m_angle, Axis) * m_rotation;
		else
			transform.localRotation = m_rotation * Quaternion.AngleAxis(m_angle, Axis);
    }
}
