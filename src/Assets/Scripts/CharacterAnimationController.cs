/*
 * Routes animation requests for one character to one of three back ends: an exSpriteAnimation
 * found among the children, the legacy Animation in _animationDefault when IsEnemyAnimation is
 * set, or _animationFriend when it is not. Callers pass either a clip name or a
 * CharacterAnimationState. A state is first resolved through the _animations table to a clip name
 * and then dispatched. The private IsExAnimation check picks the sprite path whenever the legacy
 * Animation selected by IsEnemyAnimation is unassigned, and the play, stop, IsPlaying and length
 * calls all branch on it. Rotate works only on the exSprite, whichever back end is used.
 */
using UnityEngine;

public class CharacterAnimationController : MonoBehaviour {

    /// <summary>
    /// Maps each CharacterAnimationState to a clip name. It must be assigned, since both lookups
    /// iterate it without a null check.
    /// </summary>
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
        // Sprite components are looked up only when IsExSpriteAnimation is set. Otherwise Sprite
        // and SpriteAnimation stay null until assigned through the properties, and Rotate and the
        // sprite-path branches do nothing.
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

        // Turning right decides from the sign of scale.x, while turning left decides from
        // isHFlipped.
        bool flipped = _sprite.scale.x < 0;

        // Each branch calls HFlip only when the sprite is not already in the wanted state. With
        // DefaultOrientationRight true, facing left means mirrored and facing right means
        // unmirrored; with it false the mapping is reversed.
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
                if (_sprite.isHFlipped)
                {
                    _sprite.HFlip();
                }
            }
        }
        else
        {
            if(DefaultOrientationRight)
            {
                if (flipped)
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

    /// <summary>
    /// An unmapped state resolves to an empty name and is ignored, so a missing entry in
    /// _animations plays nothing.
    /// </summary>
    public void PlayAnimation(CharacterAnimation.CharacterAnimationState p_state)            
    {
        string animationName = GetAnimationState(p_state);
        if (!string.IsNullOrEmpty(animationName))
        {
            this.PlayAnimation(animationName);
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
                // The speed is set on the named state before Play rather than passed to Play.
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
        string animationName = GetAnimationState(p_state);
        if (!string.IsNullOrEmpty(animationName))
        {
            return IsPlaying(animationName);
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
        // Reached only when the sprite path is chosen but no exSpriteAnimation is present.
        return false;
    }

    public bool IsPaused(string p_animation)
    {
        // Only the exSpriteAnimation is consulted, regardless of IsExAnimation, so this returns
        // false whenever _spriteAnimation is null.
        if (_spriteAnimation != null)
        {
            return _spriteAnimation.IsPaused(p_animation);
        }
        return false;
    }

    public float GetAnimationLength(string p_animation)
    {
        // -1 remains the result only when the sprite path is chosen and _spriteAnimation is null.
        float length = -1f;

        if (IsExAnimation())
        {
            if (_spriteAnimation != null)
            {
                length = _spriteAnimation.GetAnimation(p_animation).length;
            }
        }
        else
        {
            if (IsEnemyAnimation)
            {
                length = _animationDefault[p_animation].length;
            }
            else
            {
                length = _animationFriend[p_animation].length;
            }
        }

        return length;
    }
    
    public string GetAnimationState(CharacterAnimation.CharacterAnimationState p_state)
    {
        // Linear scan that returns the first entry whose State matches, so a later duplicate entry
        // for the same state is never read here.
        foreach (CharacterAnimation characterAnimation in _animations)
        {
            if (characterAnimation.State == p_state)
            {
                return characterAnimation.AnimationClipName;
            }
        }

        return string.Empty;
    }

    public void SetAnimationName(CharacterAnimation.CharacterAnimationState p_state, string p_animation)
    {
        // Unlike the lookup, this renames every entry matching the state, so duplicates stay in
        // step.
        foreach (CharacterAnimation characterAnimation in _animations)
        {
            if (characterAnimation.State == p_state)
            {
                characterAnimation.AnimationClipName = p_animation;
            }
        }
    }

    private bool IsExAnimation()
    {
        // Example: with IsEnemyAnimation true and _animationDefault unassigned, this returns true,
        // so the exSpriteAnimation is used even when _animationFriend is set.
        return IsEnemyAnimation ? (_animationDefault == null) : (_animationFriend == null);
    }

    private string GetAnimationSound(CharacterAnimation.CharacterAnimationState p_state)
    {
        return string.Empty;
    }
}
