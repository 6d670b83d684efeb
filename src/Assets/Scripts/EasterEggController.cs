/*
 * Plays a reaction animation on this object when the InputController raises ActionEasterEgg for
 * this transform, then returns to the idle clip once the reaction finishes. Start subscribes
 * PlayReaction to that event. m_inReaction blocks re-entry while Update polls IsPlaying each frame
 * and switches back to idle.
 */
using UnityEngine;

public class EasterEggController : MonoBehaviour {

    public exSpriteAnimClip IdleAnimation;
    public exSpriteAnimClip ReactionAnimation;
    public bool OneTimeOnly;
    public bool DestroyAfter;

    private exSpriteAnimation m_anim;
    private bool m_inReaction;

    public exSpriteAnimation Anim
    {
        get
        {
            if (m_anim == null)
            {
                m_anim = GetComponent<exSpriteAnimation>();
            }

            return m_anim;
        }
    }

    void Start()
    {
        // Needs a scene object named InputController that carries an InputController component; if
        // Find returns null, this line throws.
        var input = GameObject.Find("InputController").GetComponent<InputController>();
        input.ActionEasterEgg += PlayReaction;
    }

    public void PlayReaction(Transform p_easterEgg)
    {
        if (m_inReaction)
            return;
        // The event reaches every subscriber, so each egg ignores calls meant for another
        // transform.
        if (p_easterEgg != transform)
            return;

        m_inReaction = true;
        Anim.Play(ReactionAnimation.name);

        // Disabling stops Update, so m_inReaction is never cleared. Later PlayReaction calls
        // return early and the idle clip is not resumed.
        if (OneTimeOnly)
        {
            enabled = false;
        }

        if (DestroyAfter)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (!m_inReaction)
            return;

        Debug.Log(Anim.IsPlaying(ReactionAnimation.name));
        if (!Anim.IsPlaying(ReactionAnimation.name))
        {
            m_inReaction = false;
            Anim.Play(IdleAnimation.name);
        }
    }
}
