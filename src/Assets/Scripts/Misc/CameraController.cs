/*
 * Each LateUpdate moves the rig toward either a followed Character or a fixed wanted position,
 * damping each axis with Lerp scaled by frame time. Near a boss, the follow height and distance
 * blend toward boss-specific values. A position set by SetMinimapCameraPosition returns to
 * following after TimeToFollow seconds unless it was made permanent. After each move, the audio
 * listener is placed above the target or above the floor point the camera looks at. Init runs from
 * Awake and records the camera's local pose for ResetCameraPosition.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public enum AnimationType
    {
        NONE = 0,
        IDLE,
        ZOOM_IN,
        ZOOM_OUT,
        SHAKE
    }

    /// <summary>
    /// Looked up among the children on first use, then cached.
    /// </summary>
    public AudioListener Listener
    {
        get
        {
            if (m_listener == null)
            {
                m_listener = this.GetComponentInChildren<AudioListener>();
            }
            return m_listener;
        }
    }

    public bool FollowTarget
    {
        get
        {
            return _followTarget;
        }
    }

    public float Height = 10;
    public float HeightDamping = 2;
    public float HorizontalDamping = 2;
    public float HorizontalDampingNotFollowing = 3;
    public float HeightNotFollowingDamping = 2;
    public float Distance = 10;
    public float TimeToFollow = 3;
    /// <summary>
    /// BossHeight and BossDistance replace Height and Distance as the followed target comes within
    /// BossProximity of the boss.
    /// </summary>
    public float BossHeight = 14;
    public float BossDistance = -15;
    public float BossProximity = 5;
    public Character Target;
    public Camera CurrentCamera; // Camera utilisée par le CameraController
    public Path CameraPath;
    public bool HasBoss = false;

    private float currentHeight;
    /// <summary>
    /// Seconds spent in non-following mode; once it reaches TimeToFollow, following resumes unless
    /// the position is fixed.
    /// </summary>
    private float _time = 0;
    private Vector3 _initialPosition;
    private Quaternion _initialRotation;
    private Vector3 _additionalDisplacement;
    private Animation _animation;
    private bool _followTarget = true;
    private Vector3 _wantedPosition;
    private Transform BossTransform;
    /// <summary>
    /// Set by a permanent SetMinimapCameraPosition; blocks the automatic return to following.
    /// </summary>
    private bool _fixedPosition;
    private AudioListener m_listener;
    /// <summary>
    /// Offset of the listener above the target or floor point; 0 means the listener's current world
    /// y is captured on the next update.
    /// </summary>
    public float ListenerHeight;
    public Collider FloorCollider;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Captures the child camera's pose relative to this rig so ResetCameraPosition can restore
        // it.
        _initialPosition = CurrentCamera.transform.localPosition;
        _initialRotation = CurrentCamera.transform.localRotation;
        _animation = this.GetComponentInChildren<Animation>();
        _wantedPosition = Vector3.zero;
        _time = 0;
        _additionalDisplacement = Vector3.zero;
        UpdateListenerPosition();
        if (HasBoss)
        {
            // LateUpdate reads BossTransform only when HasBoss is true, so it is fetched only in
            // that case.
            BossTransform = GameController.Instance.EnemyBase.transform;
        }
    }

    public void ChangeTarget(Character p_newTarget)
    {
        ChangeTarget(p_newTarget, Vector3.zero);
    }

    public void ChangeTarget(Character p_newTarget, Vector3 p_additionalDisplacement)
    {
        Target = p_newTarget;
        // Only the y and z of the displacement are used, and only while following outside the boss
        // zone.
        _additionalDisplacement = p_additionalDisplacement;
    }

    void LateUpdate()
    {
        // Following also needs a Target; in follow mode without a Target, the rig stays where it
        // is.
        if (Target && _followTarget)
        {
            float wantedHeight = Target.transform.position.y + Height + _additionalDisplacement.y;
            float wantedDistance = Target.transform.position.z + Distance + _additionalDisplacement.z;
            if (HasBoss)
            {
                float distanceWithBoss = Vector3.Distance(Target.transform.position, BossTransform.position);
                if (distanceWithBoss < BossProximity)
                {
                    // t grows from 0 at the edge of the zone to 1 at the boss: with BossProximity
                    // 5 and distance 2, t is 0.6, height blends from 10 to 14 to give 12.4, and
                    // distance blends from 10 to -15 to give -5. The additional displacement is
                    // dropped inside the zone.
                    float t = 1.0f - distanceWithBoss / BossProximity;
                    wantedHeight = Target.transform.position.y + Mathf.Lerp(Height, BossHeight, t);
                    wantedDistance = Target.transform.position.z + Mathf.Lerp(Distance, BossDistance, t);
                }
            }
            currentHeight = transform.position.y;
            // Scaling by deltaTime moves a fixed fraction of the gap each frame: damping 2 at 0.02
            // s moves 4% of the way. Mathf.Lerp clamps the fraction at 1, so a long frame snaps to
            // the goal.
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, HeightDamping * Time.deltaTime);
            float nextPosX = Mathf.Lerp(transform.position.x, Target.transform.position.x, HorizontalDamping * Time.deltaTime);
            float nextPosZ = Mathf.Lerp(transform.position.z, wantedDistance, HorizontalDamping * Time.deltaTime);
            Vector3 newPosition = Target.transform.position;
            newPosition.x = nextPosX;
            newPosition.z = nextPosZ;

            // Damp the height
            newPosition.y = currentHeight;
            transform.position = newPosition;
        }
        // Runs even without a Target. The rig heads for _wantedPosition offset by Height on y and
        // Distance on z, and straight for its x.
        if (!_followTarget)
        {
            float wantedHeight = _wantedPosition.y + Height;
            float wantedDistance = _wantedPosition.z + Distance;
            currentHeight = transform.position.y;
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, HeightNotFollowingDamping * Time.deltaTime);
            float nextPosX = Mathf.Lerp(transform.position.x, _wantedPosition.x, HorizontalDampingNotFollowing * Time.deltaTime);
            float nextPosZ = Mathf.Lerp(transform.position.z, wantedDistance, HorizontalDampingNotFollowing * Time.deltaTime);
            Vector3 newPosition = _wantedPosition;
            newPosition.x = nextPosX;
            newPosition.z = nextPosZ;
            // Damp the height
            newPosition.y = currentHeight;
            transform.position = newPosition;
            // While the position is fixed the timer keeps running, so after DisableFixedCamera
            // following resumes on the next frame if TimeToFollow has already passed.
            if (_time >= TimeToFollow && !_fixedPosition)
            {
                _followTarget = true;
                _time = 0;
            }
            else
            {
                _time += Time.deltaTime;
            }
        }
        UpdateListenerPosition();
    }

    private void UpdateListenerPosition()
    {
        // With no FloorCollider assigned, the listener is never moved.
        if (FloorCollider == null)
        {
            return;
        }
        if (ListenerHeight == 0)
        {
            ListenerHeight = Listener.transform.position.y;
        }
        if (Target && _followTarget)
        {
            Listener.transform.position = Target.transform.position + Vector3.up * ListenerHeight;
        }
        else
        {
            // When not following, the listener goes above the first hit on FloorCollider along the
            // camera's view ray; if the ray misses it, the listener stays where it is.
            RaycastHit[] hits = Physics.RaycastAll(CurrentCamera.transform.position, CurrentCamera.transform.forward, Mathf.Infinity, LayerMask.NameToLayer("default"));
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider == FloorCollider)
                {
                    Listener.transform.position = hit.point + Vector3.up * ListenerHeight;
                    break;
                }
            }
        }
    }

    public void SetMinimapCameraPosition(Vector3 p_position, bool p_permanent = false)
    {
        // Switches to non-following mode at once and restarts the timer; p_permanent keeps the
        // camera here until DisableFixedCamera is called.
        _wantedPosition = p_position;
        _followTarget = false;
        _fixedPosition = p_permanent;
        _time = 0;
    }

    public void DisableFixedCamera()
    {
        _fixedPosition = false;
    }

    public void SetFollowTarget(bool p_follow)
    {
        _followTarget = p_follow;
        if (_followTarget)
        {
            // Resetting the timer gives the next non-following stretch its full TimeToFollow.
            _time = 0;
        }
    }

    public void PlayAnimation(AnimationType p_type)
    {
    }

    public void ResetCameraPosition()
    {
        // Restores the child camera's local pose from Init; the rig's own world position is
        // unchanged.
        CurrentCamera.transform.localPosition = _initialPosition;
        CurrentCamera.transform.localRotation = _initialRotation;
    }
}
