/*
 * Advances the child AnchorToPath's PathPosition by Speed units per second each frame.
 */
using UnityEngine;

public class MoveAlongPath : MonoBehaviour
{
	public float Speed;
	private AnchorToPath m_anchor;

	private void Awake()
	{
		m_anchor = GetComponentInChildren<AnchorToPath>();
	}

	private void Update()
	{
		m_anchor.PathPosition += Speed * Time.deltaTime;
	}
}
