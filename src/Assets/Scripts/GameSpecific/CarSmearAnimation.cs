/*
 * On start, plays the sprite animation configured for the primary hero's character on this
 * object's exSpriteAnimation, and does nothing if that component is absent.
 */
using UnityEngine;

public class CarSmearAnimation : MonoBehaviour
{
    [System.Serializable]
    public class SmearAnimation
    {
        public Character.CharacterName CharacterName;
        public string AnimationName;
    }

    public SmearAnimation[] smearAnimations;

    private exSpriteAnimation _currentAnimation;

	void Start ()
    {
        _currentAnimation = GetComponent<exSpriteAnimation>();
        if (_currentAnimation == null)
        {
            return;
        }
        Character.CharacterName charName = HeroController.Instance.PrimaryHero;
        PlaySmearAnimation(charName);
	}

    private void PlaySmearAnimation(Character.CharacterName p_character)
    {
        string animationName = string.Empty;
        // The first entry whose CharacterName matches wins; with no match the name stays empty and
        // Play is still called with it.
        foreach (SmearAnimation smear in smearAnimations)
        {
            if (p_character == smear.CharacterName)
            {
                animationName = smear.AnimationName;
                break;
            }
        }
        _currentAnimation.Play(animationName);
    }
}
