/*
 * Turns left mouse button input into game actions. On each frame where input is enabled and the
 * button is pressed, held or released, it raycasts against the UI layer and then the world, and it
 * times the press. On release it reports a click on the hit object; while the button is held past
 * ClickThreshold it sends move targets instead. Clicks are routed by the hit object's layer to the
 * matching Action field, and anything else counts as ground and goes to ActionMove. Clicks and the
 * public ActionButton methods re-enable camera follow on the hero.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
	public System.Action Attack1;
	public System.Action Attack2;
	public System.Action AbilityReturn;
	public System.Action<bool> PauseEvent;

	public System.Action<Transform> ActionTower;
	public System.Action<Transform> ActionEnemy;
	public System.Action<Transform> ActionBase;

	public System.Action<Vector3> ActionMove;
	public System.Action<Transform> ActionEasterEgg;
	 
	public bool IsUITriggered { get { return m_isUITriggered; } }

	/// <summary>
	/// Moved to just above the ground point of each move click, where the "click" feedback plays.
	/// </summary>
	public Transform InputPivot;

	// Control click
	public float ClickThreshold = 0.2f;
	
	bool m_isUITriggered;
	bool m_isDraging;
	[HideInInspector]
	public float _clickTimerThreshold=0.2f;
	
	bool m_inputDown;
	
	bool _clicked;
	bool _dragged;

	Vector3 _touchStartPosition = Vector3.zero;
	Vector3 _touchEndPosition = Vector3.zero;
	public float _touchMovementThresholdEditor=0.1f;
	public float _touchMovementThresholdDevice=7.0f;
	float _touchMovementThreshold;

	public float _dragThresholdEditor=0.1f;
	public float _dragThresholdDevice=7.0f;
	float _dragThreshold;

	Vector3 _lastPosition = Vector3.zero;
	RaycastHit _hit;
	Transform _lastObjectClicked;

	FeedbackDispatcher m_feedbackDispatcher;

	/// <summary>
	/// Looks up the FeedbackDispatcher on this object on first access and caches it for later
	/// calls.
	/// </summary>
	public FeedbackDispatcher Feedback
	{
		get
		{
			if(m_feedbackDispatcher == null)
			{
				m_feedbackDispatcher = GetComponent<FeedbackDispatcher>();
			}
			
			return m_feedbackDispatcher;
		}
	}
	
	void Start()
	{
		Init();
	}
	
	void Init()
	{
		m_isUITriggered = false;
		m_isDraging = false;
		_clicked = false;
		m_inputDown = false;

		_touchStartPosition = Vector3.zero;
		_touchEndPosition = Vector3.zero;
		
		m_clickDuration = 0f;

		_touchMovementThreshold = _touchMovementThresholdEditor;
		_dragThreshold = _dragThresholdEditor;
	}
	
	void Update()
	{
		if (m_enableInput)
		{
			ProcessInput();
		}
	}
	
	void ProcessInput()
	{
		// Frames where the left button is not involved are skipped entirely, so timing and
		// raycasts only run during a press.
		if (!Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))
			return;
		
		Vector3 touchPosition = Input.mousePosition;
		
		// Once the UI is hit on any frame of a press, the flag stays set until release and
		// suppresses both hold moves and the click.
		if (HasClickedOnUI(touchPosition))
		{
			m_isUITriggered = true;
		}

		// Runs after the UI raycast, so _hit afterwards holds the world hit whose point the hold
		// and click use.
		CheckObjectClicked(touchPosition);
		
		if (Input.GetMouseButtonDown(0))
		{
			// On the press frame GetMouseButton is also true, so this cancels the addition below
			// and timing starts at zero. For example, with ClickThreshold 0.2, holding 0.15s gives
			// a click, while holding 0.5s gives hold moves and no click.
			m_clickDuration -= Time.deltaTime;
		}

		if (Input.GetMouseButton(0))
		{
			m_clickDuration += Time.deltaTime;
			
			if (m_isUITriggered == false)
			{
				if (m_clickDuration > ClickThreshold)
				{
					ActionHold(_hit.point);
				}
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (m_isUITriggered == false)
			{
				// The second test means a press that ends on one frame lasting at least
				// ClickThreshold still yields a click.
				if (m_clickDuration <= ClickThreshold ||
				    Time.deltaTime >= ClickThreshold)
				{
					ActionClick(_lastObjectClicked, _hit.point);
				}
			}
			
			// Reset on release so the next press starts with no target, no UI flag and zero
			// duration.
			_lastObjectClicked = null;
			
			m_isUITriggered = false;
			
			m_clickDuration = 0f;
		}
	}
	
	bool HasClickedOnUI(Vector3 p_position)
	{
		Ray ray = UICamera.currentCamera.ScreenPointToRay(p_position);
		bool hasHit = Physics.Raycast(ray, out _hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("UI"));
		return hasHit;
	}
	
	bool CheckObjectClicked(Vector3 p_position)
	{
		Ray ray = Camera.main.ScreenPointToRay(p_position);
		
		_lastObjectClicked = null;
		
		// Every layer except Player can be hit, so the hero never blocks a click on what lies
		// behind it.
		bool hasHit = Physics.Raycast(ray, out _hit, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("Player")));

		if (hasHit)
		{
			_lastObjectClicked = _hit.transform;
			_lastPosition = _hit.point;
		}
		
		return hasHit;
	}
	
	public void ActionButton0()
	{
		if (Attack1 != null)
		{
			Attack1();
		}

		if(GameController.Instance.CameraController.FollowTarget == false)
		{
			FocusHero();
		}
	}
	
	public void ActionButton1()
	{
		if (Attack2 != null)
		{
			Attack2();
		}

		if(GameController.Instance.CameraController.FollowTarget == false)
		{
			FocusHero();
		}
	}

	public void ActionButtonReturn()
	{
		if (AbilityReturn != null)
		{
			AbilityReturn();
		}
		
		if(GameController.Instance.CameraController.FollowTarget == false)
		{
			FocusHero();
		}
	}
	
	void ActionClick(Transform p_target, Vector3 p_touchPosition)
	{
		// Clicks that hit nothing in the world do nothing, not even refocus the camera.
		if (p_target == null)
			return;
		
		if(GameController.Instance.CameraController.FollowTarget == false)
		{
			FocusHero();
		}

		// Layers are checked in this order, and any layer not listed is treated as ground and
		// becomes a move order.
		if (p_target.gameObject.layer == LayerMask.NameToLayer("Tower"))
		{
			if (ActionTower != null)
			{
				ActionTower(p_target);
			}
		}
		else if (p_target.gameObject.layer == LayerMask.NameToLayer("Enemy"))
		{
			if (ActionEnemy != null)
			{
				ActionEnemy(p_target);
			}
		}
		else if (p_target.gameObject.layer == LayerMask.NameToLayer("Base"))
		{
			if (ActionBase != null)
			{
				ActionBase(p_target);
			}
		}
		else if (p_target.gameObject.layer == LayerMask.NameToLayer("EasterEgg"))
		{
			if (ActionEasterEgg != null)
			{
				ActionEasterEgg(p_target);
			}
		}
		else
		{
			if (ActionMove != null)
			{
				// The pivot sits 0.1 units above the hit point. The pivot move and the feedback
				// only happen when ActionMove has a subscriber.
				InputPivot.position = p_touchPosition+Vector3.up*0.1f;
				this.Feedback.PF("click");
				ActionMove(p_touchPosition);
			}
		}
	}
	
	void ActionHold(Vector3 p_touchPosition)
	{
		if (ActionMove != null)
		{
			ActionMove(p_touchPosition);
		}
	}
	
	void ActionSwipe(Transform p_target)
	{
	}

	private bool m_enableInput = true;
	private float m_clickDuration = 0f;

	public void EnableInput() { m_enableInput = true; }
	public void DisableInput() { m_enableInput = false; }

	/// <summary>
	/// Only switches camera following on; nothing here switches it off.
	/// </summary>
	void FocusHero()
	{
		// Focus hero.
		if(GameController.Instance.CameraController.FollowTarget == false)
		{
			GameController.Instance.CameraController.SetFollowTarget(true);
		}
	}
}
