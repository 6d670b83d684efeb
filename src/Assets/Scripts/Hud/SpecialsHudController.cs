/*
 * Runs the HUD for the active hero's two special attacks and the return-to-base button. Start
 * locks both slots and records a lock state per hero, keyed by character name, for the active and
 * the standby hero. Level-up events unlock slot 1 at level 3 and slot 2 at level 5 through a
 * delayed coroutine. Update pushes cooldowns to both slots each frame, rebuilds the icons after an
 * unlock or when the active hero changes, and fills the return-to-base cooldown sprite. The action
 * methods check cooldowns, fire a SpecialAttack event and forward the press to the
 * InputController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialsHudController : MonoBehaviour 
{
    #region STRUCTS
    /// <summary>
    /// Per-hero lock flags. As a struct it is copied when read from the dictionary, so a change
    /// only sticks once the copy is written back.
    /// </summary>
    private struct SpecialLocks 
    {
        public bool Special1Locked;
        public bool Special2Locked;
    }

    private struct SpecialStrings 
    {
        public string Special1;
        public string Special2;
    }
    #endregion

    #region FIELDS
    public SpecialHud AttackHud1;
    public SpecialHud AttackHud2;

    public Collider ReturnBaseButtonCollider;
    public UISprite ReturnBaseCooldown;

    private Hero m_hero;
    private InputController m_inputController;
    /// <summary>
    /// Set when the icons must be rebuilt on the next Update; UpdateIcons clears it.
    /// </summary>
    private bool m_levelUpEvent;
    /// <summary>
    /// Cleared when an unlock coroutine starts and set by Update when the active hero changes, so
    /// the coroutine can tell whether a swap happened during its wait.
    /// </summary>
    private bool m_heroesSwapped;
    private Dictionary<Character.CharacterName, SpecialLocks> m_specialLockMapper;
    #endregion

    #region MONOBEHAVIOURS

    private void Start()
    {
        m_inputController = GameObject.Find("InputController").GetComponent<InputController>();
        AttackHud1.LockedSpecial();
        AttackHud2.LockedSpecial();
        SpecialLocks activeHeroLocks = new SpecialLocks();
        activeHeroLocks.Special1Locked = true;
        activeHeroLocks.Special2Locked = true;
        SpecialLocks standbyHeroLocks = new SpecialLocks();
        standbyHeroLocks.Special1Locked = true;
        standbyHeroLocks.Special2Locked = true;

        m_specialLockMapper = new Dictionary<Character.CharacterName, SpecialLocks>();
        // Only these two heroes get entries; UpdateIcons indexes the map by the active hero's
        // name, which throws KeyNotFoundException for any other name.
        m_specialLockMapper[GameController.Instance.ActiveHero.SelfCharacterName] = activeHeroLocks;
        m_specialLockMapper[GameController.Instance.StandbyHero.SelfCharacterName] = standbyHeroLocks;

        GameEventController.RegisterForEvent(gameObject, GameEventType.LevelUp, "EventLevelUp");
        // True so that the first Update draws the icons and sets m_hero.
        m_levelUpEvent = true;
        m_heroesSwapped = false;
    }

    private void Update()
    {
        UpdateCooldowns();
        if (m_levelUpEvent)
        {
            UpdateIcons();
        }

        // m_hero is null until the first UpdateIcons and differs after a swap; either way the
        // unlock effects are stopped and the icons are redrawn for the new hero.
        if (m_hero != GameController.Instance.ActiveHero)
        {
            m_heroesSwapped = true;
            DisableUnlockAnimations();
            UpdateIcons();
        }

        // Set the return to base cooldown.
        if (GameController.Instance.ReturnCooldown > 0)
        {
			if (ReturnBaseCooldown)
			{
	            // Fraction of the cooldown left: ReturnCooldown 3 with ReturnToBaseCooldown 10
	            // gives 0.3.
	            ReturnBaseCooldown.fillAmount = Mathf.Clamp(GameController.Instance.ReturnCooldown / GameController.Instance.ReturnToBaseCooldown, 0, 1);
			}
            ReturnBaseButtonCollider.enabled = false;
        }
        else if (ReturnBaseCooldown && ReturnBaseCooldown.fillAmount > 0)
        {
            ReturnBaseCooldown.fillAmount = 0;
        }
        ReturnBaseButtonCollider.enabled = true;
    }

    private void UpdateIcons()
    {
        m_hero = GameController.Instance.ActiveHero;
        m_levelUpEvent = false; 
        if (m_specialLockMapper[m_hero.SelfCharacterName].Special1Locked)
        {
            AttackHud1.LockedSpecial();
        }
        else
        {
            AttackHud1.ShowSpecial(m_hero, m_hero.SpecialAttack1, GameStrings.For[m_hero.SelfCharacterName].Special1Sprite);
        }

        if (m_specialLockMapper[m_hero.SelfCharacterName].Special2Locked)
        {
            AttackHud2.LockedSpecial();
        }
        else
        {
            AttackHud2.ShowSpecial(m_hero, m_hero.SpecialAttack2, GameStrings.For[m_hero.SelfCharacterName].Special2Sprite);
        }
    }

    private void UpdateCooldowns()
    {
        // There is no hero before the first icon update, so there is nothing to read.
        if (m_hero == null)
		{
			return;
		}

        AttackHud1.SetCooldown(m_hero.SpecialAttack1CooldownPercent);
        AttackHud2.SetCooldown(m_hero.SpecialAttack2CooldownPercent);
    }

    /// <summary>
    /// Stops both slots' unlock tweens, resets them to their start state and hides both unlock
    /// effects, so an effect begun for one hero does not carry over to the other.
    /// </summary>
    private void DisableUnlockAnimations()
    {
        UITweener tween = AttackHud1.GetComponent<UITweener>();
        tween.Play(true);
        tween.Reset();
        tween.enabled = false;

        tween = AttackHud2.GetComponent<UITweener>();
        tween.Play(true);
        tween.Reset();
        tween.enabled = false;

        AttackHud1.UnlockAnimation.SetActive(false);
        AttackHud2.UnlockAnimation.SetActive(false);
    }

    private void ActionButton0()
    {
        // A press is dropped while the attack is still cooling down; before any hero is set it
        // goes through.
        if (m_hero && m_hero.SpecialAttack1CooldownPercent > 0)
		{
			return;
		}

        GameEventController.FireEvent(GameEventType.SpecialAttack);
        if (m_inputController)
        {
            m_inputController.ActionButton0();
        }
    }

    private void ActionButton1()
    {
        if (m_hero && m_hero.SpecialAttack2CooldownPercent > 0)
		{
			return;
		}

        GameEventController.FireEvent(GameEventType.SpecialAttack);
        if (m_inputController)
        {
            m_inputController.ActionButton1();
        }
    }

    private void ActionReturn()
    {
        if (GameController.Instance.ReturnCooldown > 0)
        {
            return;
        }
        
        // The return button fires the same SpecialAttack event as the special attacks.
        GameEventController.FireEvent(GameEventType.SpecialAttack);
        if (m_inputController)
        {
            m_inputController.ActionButtonReturn();
        }
    }

    #endregion

    #region CALLBACKS

    /// <summary>
    /// Level up event handler.
    /// </summary>
    /// <param name="p_params">
    /// A <see cref="System.Object[]"/>
    /// </param>
    private void EventLevelUp(object[] p_params)
    {
        // The hero that levelled up is expected at index 1; null or shorter arguments are ignored.
        if (p_params == null || p_params.Length < 2)
        {
            return;
        }
        Hero triggerHero = p_params[1] as Hero;
        if (triggerHero == null)
        {
            return;
        }

        // Level 3 unlocks the first special and level 5 the second; other levels change nothing
        // here.
        if (triggerHero.CurrentLevel == 3)
        {
            StartCoroutine(AnimateSpecialUnlock(triggerHero, AttackHud1, 1));
        }

        if (triggerHero.CurrentLevel == 5)
        {
            StartCoroutine(AnimateSpecialUnlock(triggerHero, AttackHud2, 2));
        }
    }

    #endregion

    #region COROUTINES

    /// <summary>
    /// Animates the special meter refresh when an hero levels up.
    /// </summary>
    /// <param name="p_hero">
    /// A <see cref="Hero"/>
    /// </param>
    /// <param name="p_hud">
    /// A <see cref="SpecialHud"/>
    /// </param>
    /// <returns>
    /// A <see cref="IEnumerator"/>
    /// </returns>
    private IEnumerator AnimateSpecialUnlock(Hero p_hero, SpecialHud p_hud, int p_specialNumber)
    {
        UITweener tween = p_hud.GetComponent<UITweener>();
        GameObject unlockAnim = p_hud.UnlockAnimation;

        m_heroesSwapped = false;
        // WaitForSeconds runs on scaled time, so the delay does not advance while the game is
        // paused with timeScale at 0.
        yield return new WaitForSeconds(1.5f);

        SpecialLocks heroLocks = m_specialLockMapper[p_hero.SelfCharacterName];
        if (p_specialNumber <= 1)
        {
            heroLocks.Special1Locked = false;
        }
        else
        {
            heroLocks.Special2Locked = false;
        }
        // Writes the modified copy back; without this the unlock would be lost.
        m_specialLockMapper[p_hero.SelfCharacterName] = heroLocks;

        // Makes the next Update call UpdateIcons, which shows the newly unlocked slot if this hero
        // is the active one.
        m_levelUpEvent = true;
        // The unlock effect plays only if no hero swap happened during the 1.5 second wait.
        if (!m_heroesSwapped)
        {
            tween.enabled = true;
            tween.Reset();
            tween.Play(true);

            if (unlockAnim)
            {
                unlockAnim.SetActive(true);
            }
        }

        yield return new WaitForSeconds(4);
        if (unlockAnim)
        {
            p_hud.UnlockAnimation.SetActive(false);
        }

        tween.Play(true);
        tween.Reset();
        tween.enabled = false;
    }

    #endregion
}
