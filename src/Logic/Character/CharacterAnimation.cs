using UnityEngine;


/// <summary>
/// This object have the clip names of the character animation states
/// </summary>
[System.Serializable]
public class CharacterAnimation
{
    /// <summary>
    /// Each state pairs with a clip name in CharacterAnimation.
    /// </summary>
    public enum CharacterAnimationState
    {
        IDLE, //Idle state animation.
        ATTACK, //Attack state animation.
        WALK, //Move state animation.
        DEATH, //Death state animation.
        TURN, //Rotate animation.
        ACTIVATE, //Towers only - launch animation
        DEACTIVATE, //Towers only - deactivate animation
        DEACTIVATE_IDLE,
        SPAWN, // Minion only - spawn animation after getting revealed from summon.
        ON_HIT, //Play an animation when the character is hit
        DESTROYED, //Play an animation when the character is destroyed
        START_SPAWN,
        END_SPAWN,
    }

    /// <summary>
    /// Maps one animation state to the name of the clip played for it.
    /// </summary>
    public CharacterAnimationState State;
    public string AnimationClipName;
}
