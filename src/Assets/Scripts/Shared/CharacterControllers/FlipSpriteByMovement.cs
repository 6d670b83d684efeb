/*
 * Flips a child exSprite horizontally to face the way the object moves on screen, measuring each
 * frame's displacement in local or world space against the camera's right axis.
 */
using UnityEngine;

/// <summary>
/// Flip sprite by movement.
/// </summary>
public class FlipSpriteByMovement : MonoBehaviour {

	#region Attributes

	#region Public
	public Camera MainCamera;
	public MovementSpaces MovementSpace = MovementSpaces.Local;
	public DefaultOrientations DefaultOrientation = DefaultOrientations.Right;

	#endregion

	#region Private

	/// <summary>
	/// Holds the last position of the object, so we can calculate movement of other directions.
	/// </summary>
	private Vector3 m_lastPos;
	
	private exSprite m_sprite;
	private bool m_started;
	private bool m_firstFlip = true;
	#endregion

	#endregion

	#region Methods

	#region MonoBehaviour
	
	void Start () {
		if(MainCamera == null){
			MainCamera = Camera.main;
		}

		if(MovementSpace == MovementSpaces.Local){
			m_lastPos = transform.localPosition;
		}
		else{
			m_lastPos = transform.position;
		}

		m_sprite = GetComponentInChildren<exSprite>();
		m_started = true;
	}

    void Update()
    {	
		Vector3 movedDistance;
		if(MovementSpace == MovementSpaces.Local){
			movedDistance = transform.localPosition - m_lastPos;
			m_lastPos = transform.localPosition;

		}
		else{
			movedDistance = transform.position - m_lastPos;
			m_lastPos = transform.position;
		}
		// Example: a move of (-0.01, 0, 0) with camera right (1, 0, 0) gives -0.01, so flip is
		// true; a left-facing default negates this to 0.01 and leaves the sprite unflipped.
		float movedDir = Vector3.Dot(movedDistance, MainCamera.transform.right);
		if(DefaultOrientation == DefaultOrientations.Left){
			movedDir *= -1;
		}
		bool flip = false;
		if(movedDir < 0){
			flip = true;
		}
		// Moves smaller than 0.002 units keep the current facing, and HFlip runs only when the
		// wanted flip differs from isHFlipped.
		if(Mathf.Abs(movedDir) >= 0.002f && flip != m_sprite.isHFlipped){
			m_sprite.HFlip();
		}
	}

	#endregion

	#region Other
	public enum MovementSpaces
	{
		Local,
		Global
	}

	public enum DefaultOrientations
	{
		Right,
		Left
	}
	#endregion

	#endregion
}
