/*
 * A destructible wall. On the first Fall call it plays its destroy animation and fires WallFall,
 * then counts frame time in Update until the clip length has passed. At that point it deactivates
 * DisableObjectOnDestroy and any child NavMeshObstacle object. With no child Animation, the wall
 * is disabled at once. IsAlive turns false when the wall is disabled, which also stops the timer.
 */
using UnityEngine;

public class EnemyWall : MonoBehaviour 
{
    public string WallAnimation = "enemy_base_wall_destroy";

    public bool IsAlive;
    public GameObject DisableObjectOnDestroy;

    private Animation _animation;
    private bool _eventFallCalled;
    private float _animationLength;
    private float _time;

	// Use this for initialization
	void Awake () 
    {
        IsAlive = true;
        _animation = GetComponentInChildren<Animation>();
	}

    public void Fall()
    {
        // Makes Fall run once, so WallFall is fired once per wall.
        if (_eventFallCalled)
            return;

        if (_animation)
        {
            _animation.Play(WallAnimation);
            _animationLength = _animation[WallAnimation].length;
        }
        else
        {
            DisableWall();
        }

        GameEventController.FireEvent(GameEventType.WallFall);

        _eventFallCalled = true;
    }

    public void DisableWall()
    {
        // DisableObjectOnDestroy must be assigned; it is dereferenced without a check.
        DisableObjectOnDestroy.SetActive(false);
        var navMesh = GetComponentInChildren<NavMeshObstacle>();
        if(navMesh != null)
        {
            navMesh.gameObject.SetActive(false);
        }
        IsAlive = false;
    }
	
    void Update()
    {
        if (_eventFallCalled && IsAlive)
        {
            // Example: for a 1.5-second clip, the wall is disabled on the first frame after _time
            // passes 1.5. Time is summed from Time.deltaTime, so it follows time scale.
            if (_time > _animationLength)
            {
                DisableWall();
            }
            else
            {
                _time += Time.deltaTime;
            }
        }
    }
}
