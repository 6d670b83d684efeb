using UnityEngine;

public class CharacterAnimationController : MonoBehaviour {

    public CharacterAnimation[] _animations;

	private exSprite _sprite;
    
	private exSpriteAnimation _spriteAnimation;

    public Animation _animationDefault;

    public Animation _animationFriend;

    public bool IsExSpriteAnimation = true;
    public bool DefaultOrientationRight = true;

    public bool IsEnemyAnimation = true;
    public bool IsRightSprite = true;
    private string m_currentSoundName = null;
    private CharacterAnimation.CharacterAnimationState m_currentState;

    public exSprite Sprite { 
        get {
            return _sprite;
        }
        set {
            _sprite = value;
        }
    }

    public exSpriteAnimation SpriteAnimation { 
        get {
            return _spriteAnimation;
        }
        set {
            _spriteAnimation = value;
        }
    }
	
	// Use this for initialization
	void Awake () {
        if (IsExSpriteAnimation)
        {
            _sprite = GetComponentInChildren<exSprite>();
            _spriteAnimation = GetComponentInChildren<exSpriteAnimation>(); 
        }
	}

    public void Rotate(bool p_flipRight)
    {
        if (_sprite == null)
            return;

        bool flipped = _sprite.scale.x < 0;

        if (p_flipRight == false)
        {
            if(DefaultOrientationRight)
            {
                if (_sprite.isHFlipped == false)
                {
                    _sprite.HFlip();
                }
            }
            else
            {
                if (_sprite.isHFlipped == true)
                {
                    _sprite.HFlip();
                }
            }
        }
        else
        {
            if(DefaultOrientationRight)
            {
                if (flipped == true)
                {
                    _sprite.HFlip();
                }
            }
            else
            {
                if (flipped == false)
                {
                    _sprite.HFlip();
                }
            }
        }
    }

    public void PlayAnimation(CharacterAnimation.CharacterAnimationState p_state)            
    {
        string p_animation = GetAnimationState(p_state);
        if (!string.IsNullOrEmpty(p_animation))
        {
            this.PlayAnimation(p_animation);
        }
    }

    public void PlayAnimation(string p_animation)
    {
        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
            {
                _spriteAnimation.Play(p_animation);
            }
        }
        else
        {
            if (IsEnemyAnimation)
            {
                _animationDefault.Play(p_animation);
            }
            else
            {
                _animationFriend.Play(p_animation);
            }
        }
    }

    public void PlayAnimation(string p_animation, float p_speed)
    {
        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
            {
                _spriteAnimation.GetAnimation(p_animation).speed = p_speed;
                _spriteAnimation.Play(p_animation);
            }
        }
        else
        {
            if (IsEnemyAnimation)
            {
                _animationDefault[p_animation].speed = p_speed;
                _animationDefault.Play(p_animation);
            }
            else
            {
                _animationFriend[p_animation].speed = p_speed;
                _animationFriend.Play(p_animation);
            }
        }
    }

    public void StopAnimation()
    {
        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
             {
                _spriteAnimation.Stop();
             }
         }
        else
        {
            if (IsEnemyAnimation)
            {
                _animationDefault.Stop();
            }
            else
            {
                _animationFriend.Stop();
            }
        }
    }

    public bool IsPlaying(CharacterAnimation.CharacterAnimationState p_state)
    {
        string p_animation = GetAnimationState(p_state);
        if (!string.IsNullOrEmpty(p_animation))
        {
            return IsPlaying(p_animation);
        }

        return false;
    }

    public bool IsPlaying(string p_animation)
    {
        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
            {
                return _spriteAnimation.IsPlaying(p_animation);
            }
        }
        else
        {
            if (IsEnemyAnimation)
            {
                return _animationDefault.IsPlaying(p_animation);
            }
            else
            {
                return _animationFriend.IsPlaying(p_animation);
            }
        }
        return false;
    }

    public bool IsPaused(string p_animation)
    {
        if (_spriteAnimation != null)
        {
            return _spriteAnimation.IsPaused(p_animation);
        }
        return false;
    }

    public float GetAnimationLength(string p_animation)
    {
        float p_result = -1f;

        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
            {
                p_result = _spriteAnimation.GetAnimation(p_animation).length;
            }
        }
        else
        {
            if (IsEnemyAnimation)
            {
                p_result = _animationDefault[p_animation].length;
            }
            else
            {
                p_result = _animationFriend[p_animation].length;
            }
        }

        return p_result;
    }
    
    public string GetAnimationState(CharacterAnimation.CharacterAnimationState p_state)
    {
        string p_result = string.Empty; 

        foreach (CharacterAnimation p_animation in _animations)
        {
            if (p_animation.State == p_state)
            {
                p_result = p_animation.AnimationClipName;
                return p_result; 
            }
        }

        return p_result;
    }

    public void SetAnimationName(CharacterAnimation.CharacterAnimationState p_state, string p_animation)
    {
        foreach (CharacterAnimation _animation in _animations)
        {
            if (_animation.State == p_state)
            {
                _animation.AnimationClipName = p_animation;
            }
        }
    }

    private bool IsExAnimation()
    {
        return IsEnemyAnimation ? (_animationDefault == null) : (_animationFriend == null);
    }

    private string GetAnimationSound(CharacterAnimation.CharacterAnimationState p_state)
    {
        string p_result = string.Empty;
        return p_result;
    }
}
