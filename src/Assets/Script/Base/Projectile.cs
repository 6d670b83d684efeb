/*
 * Moves a projectile from its owner's ProjectilePivot to a target Character once Shoot is called,
 * then applies the attack and cleans up. With CurveHeight 0 it flies straight and tracks the
 * target's HitPivot while the target stays active. Otherwise it follows an arc over the ground
 * toward the target's position and explodes on the ground. Hits go to Character.OnHit or
 * GameController.OnAreaHit, after which the hit particle is spawned and the object is destroyed
 * once kept particles finish. A projectile that stays still for c_timeoutTime, or ends its path
 * without a direct hit, removes itself.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public float CurveHeight;
	public GameObject HitParticle;

	// if everything is destroyed, these particles should still play. (usually the most important/visible ones)
	public ParticleSystem[] KeepParticlesOnDestroy;

	// are we a BossProjectile, when true we will handle things differently.
	public bool BossProjectile;

	/// <summary>
	/// Seconds a projectile may stay still before it is destroyed.
	/// </summary>
	protected const float c_timeoutTime = 0.5f;
	Character m_Target;
	public float TimeToHit = 1f;

	Character _owner;
	Vector3 _targetPosition;
	Vector3 _startPosition;
	Vector3 _floorPosition;
	Vector3 _lastKnownHitPivot;
	AttackData _attack;
	bool _canUpdate;

	float _time;
	protected float _distance;
	protected Vector3 _direction;

	protected float _lastX;

	protected Vector3 _previousPosition;

	protected float _timeoutTimer;

	bool _triggered;
	
	public void Shoot(AttackData p_attack, Character p_target, Character p_owner)
	{
		if (p_target == null)
		{
			Debug.Log("why would target be null? :/");
			return;
		}
		
		m_Target = p_target;
		_owner = p_owner;
		_attack = p_attack;
		_canUpdate = true;

		_startPosition = p_owner.ProjectilePivot.position;
		// The arc is computed from this point at height zero, and the vertical offset is added
		// separately each frame.
		_floorPosition = new Vector3(_startPosition.x,0,_startPosition.z);
		_lastKnownHitPivot = m_Target.HitPivot.position;
		if (CurveHeight == 0)
		{
			_targetPosition = m_Target.HitPivot.position;
		}
		else
		{
			_targetPosition = m_Target.transform.position;
		}

		_direction = _targetPosition - _floorPosition;
		_distance = Vector3.Distance(_floorPosition, _targetPosition);

		transform.position = _startPosition;

		// Measuring the first frame from the origin normally registers movement, so the stall
		// countdown does not start right away.
		_previousPosition =Vector3.zero;
		_timeoutTimer = c_timeoutTime;
		_time = 0;
	}
	
	void Update()
	{
		float _distanceRealTime = Vector3.Distance(_previousPosition, transform.position);
		_previousPosition = transform.position;
		// Any frame moving 0.001 units or less consumes the timer; real movement resets it to
		// c_timeoutTime.
		if( _distanceRealTime <= 0.001f)
		{
			_timeoutTimer -= Time.deltaTime;
			if( _timeoutTimer <= 0)
			{
				Destroy(gameObject, 0.01f);
				return;
			}
		}
		else
		{
			_timeoutTimer = c_timeoutTime;
		}
		

		if (m_Target != null && m_Target.gameObject.activeInHierarchy && CurveHeight == 0)
		{
			_lastKnownHitPivot = m_Target.HitPivot.position;
		}
		
		if (_canUpdate)
		{
			// magic time : ^
			float progress=0;
			if (CurveHeight == 0)
			{
				progress = Mathf.Clamp(_time / TimeToHit, 0f, 1f);
				transform.position = Vector3.Lerp(_startPosition, _targetPosition, progress);
				// The target is updated after the lerp, so the path bends toward the latest
				// HitPivot one frame late.
				_targetPosition = _lastKnownHitPivot;
			}
			else
			{
				// This is not clamped, so the arc keeps going past the target until something is
				// hit or the object is destroyed.
				progress = _time / TimeToHit;
				transform.position = _floorPosition + _direction * progress;

				float y = progress+0.2f;
				float y2 = Mathf.Pow(y,2);
				// Height above the start is CurveHeight*(y - y*y) with y = progress + 0.2.
				// Progress 0 gives 0.16*CurveHeight, the peak of 0.25*CurveHeight comes at
				// progress 0.3, and progress 0.8 is back at start height.
				float _realY = -y2 * CurveHeight + (y * CurveHeight) + _startPosition.y;
				
				if(BossProjectile)
				{
					// Lerp clamps its factor, so boss projectiles travel in a straight line and
					// reach the target at progress 0.8.
					transform.position = Vector3.Lerp(_startPosition, _targetPosition, y);
				}
				else
				{
					transform.position = new Vector3(transform.position.x, _realY, transform.position.z);
				}
				
				
			}
			// if we travel the entire distance
			if (progress >= 1f && _triggered == false)
			{
				// _triggered is only set by a direct hit, so projectiles that missed or burst on
				// the ground get a short-lived AutoDestroy here.
				gameObject.AddComponent<AutoDestroy>().TimeToDestroy = 0.3f;
			}
			
			_time += Time.deltaTime;
			
		}
	}
	
	void OnTriggerEnter(Collider p_collider)
	{
		if (p_collider == collider)
		{
			return;
		}
		
		if (m_Target == null)
		{
			return;
		}

		if (CurveHeight != 0)
		{
			// Curved shots react only to the Default layer, treated as the ground, and only
			// explode after half of TimeToHit has passed.
			if (p_collider.gameObject.layer == LayerMask.NameToLayer("Default"))
			{
				// after half the distance has passed, we can create explosions when hitting the ground.
				if (_time > (TimeToHit * 0.5f))
				{
					GameController.OnAreaHit(_attack, _owner, transform.position);
					// if there is a hitparticle, we add it at our current position.
					CreateExplosion();
					DisableAndDestroyParticles();
				}
			}
		}
		else 
		{
			Character target = null;

			// Walks up from the collider so that hitting any child collider of the target counts;
			// other characters are passed through.
			for (Transform t = p_collider.transform; t != null; t = t.parent)
			{
				if (t == m_Target.transform)
				{
					target = m_Target;
					break;
				}
			}
			
			if (target)
			{
                
				// An attack with no positive Area damages only the target; otherwise everything
				// around the impact point is hit.
				if (_attack.Area <= 0f)
				{
					target.OnHit(_attack, _owner);
				}
				else
				{
					GameController.OnAreaHit(_attack, _owner, transform.position);
				}
				
				_triggered = true;
				CreateExplosion();
				DisableAndDestroyParticles();
			}

		}
	}
	
	void DisableAndDestroyParticles()
	{
		// Seconds to wait before destroying. It stays 0 when no kept system is found, so the
		// object goes right away.
		float _highestTime = 0f;
		// Disable all particle systems that can't be shown anyway.
		ParticleSystem[] children = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem c in children)
		{
			bool _keepParticle = false;
			foreach (ParticleSystem ps in KeepParticlesOnDestroy)
			{
				if (c == ps)
				{
					_keepParticle = true;
					break;
				}
			}
			
			// Emission stops on every system, but kept systems still show the particles already
			// alive.
			c.enableEmission = false;
			
			if (_keepParticle)
			{
				// keep track of the emission time, otherwise the particle will stop being displayed when it's age is beyond the lifetime.
				if (c.startLifetime > _highestTime)
				{
					// Waiting for the longest start lifetime lets the particles already emitted by
					// kept systems finish.
					_highestTime = c.startLifetime;
				}
			}
			else //disable visually the other ones
			{
				c.renderer.enabled = false;
			}
		}
		Destroy(gameObject, _highestTime);
	}
	
	public void CreateExplosion()
	{
		if (HitParticle)
		{
			GameObject o = Instantiate(HitParticle) as GameObject;
			// The explosion is placed as a sibling at the same local position, so it outlives this
			// projectile.
			o.transform.parent = transform.parent;
			o.transform.localPosition = transform.localPosition;
			o.transform.localScale = Vector3.one;
		}
	}
}
