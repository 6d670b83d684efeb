/*
 * Drives one special-attack button on the HUD, which is either locked or unlocked. Awake starts it
 * locked: lock overlay shown, button collider off, icon hidden and the locked base sprite.
 * ShowSpecial stores the hero, attack and icon sprite and switches to the unlocked look;
 * LockedSpecial switches back. While unlocked, SetCooldown fills the cooldown sprite and turns off
 * the button's hover and scale effects until the cooldown reaches zero.
 */
using UnityEngine;

public class SpecialHud : MonoBehaviour
{
    #region FIELDS

	public GameObject SpecialLocked;
    public UISprite SpecialCooldown;
	public UIButton SpecialButton;
    public UISprite SpecialIcon;
    public UISprite SpecialBase;
    public GameObject UnlockAnimation;

    private Hero m_hero;
    private AttackData m_attackData;
    private int m_previousLevel;
    private int m_unlockLevel;
	
	private bool m_specialLocked;
	
	#endregion
	
	#region METHODS

	private void Awake()
	{
        m_hero = null;
        m_attackData = null;
        m_previousLevel = -1;
        m_unlockLevel = int.MaxValue;
		
		m_specialLocked = true;
        SpecialLocked.SetActive(true);
        SpecialCooldown.fillAmount = 0;
        SpecialButton.collider.enabled = false;
        SpecialIcon.enabled = false;
        SpecialIcon.gameObject.SetActive(false);
        SpecialBase.spriteName = "special_locked";
        SpecialBase.alpha = 1f;
        SpecialBase.enabled = true;
	}

    public void LockedSpecial()
    {
        LockSpecial();
    }

    /// <summary>
    /// The sprite name is applied before the unlocked look is shown, so the icon appears with the
    /// new hero's image.
    /// </summary>
    public void ShowSpecial( Hero p_hero, AttackData p_attack, string p_spriteName )
    {
        m_hero = p_hero;
        m_attackData = p_attack;
        SpecialIcon.spriteName = p_spriteName;
        ShowSpecial();
    }
	
	private void ShowSpecial()
	{
		m_specialLocked = false;
        SpecialLocked.SetActive(false);
        SpecialButton.collider.enabled = true;
        SpecialIcon.enabled = true;
        SpecialIcon.gameObject.SetActive(true);
        SpecialCooldown.fillAmount = 0;
        SpecialBase.spriteName = "special_frame";
        SpecialBase.alpha = 1f;
	}
	
	private void LockSpecial()
	{
		// Unlike Awake, this leaves the base sprite's alpha and enabled state as they are.
		m_specialLocked = true;
        SpecialLocked.SetActive(true);
        SpecialButton.collider.enabled = false;
        SpecialIcon.enabled = false;
        SpecialIcon.gameObject.SetActive(false);
        SpecialCooldown.fillAmount = 0;
        SpecialBase.spriteName = "special_locked";
	}

    public void SetCooldown( float p_cooldown )
	{
		// Cooldown updates are ignored while locked, so the fill stays at zero.
		if (m_specialLocked)
		{
			return;
		}

        SpecialCooldown.fillAmount = p_cooldown;
        // Any cooldown above zero disables the button's UIButton and UIButtonScale; at zero or
        // below they are enabled again.
        if (p_cooldown > 0)
        {
            SetMouseOverActive(false);
        }
        else
        {
            SetMouseOverActive(true);
        }
				
	}

    private void SetMouseOverActive(bool p_state)
    {
        if (p_state)
        {
            SpecialButton.GetComponent<UIButton>().enabled = true;
            SpecialButton.GetComponent<UIButtonScale>().enabled = true;
        }
        else
        {
            SpecialButton.GetComponent<UIButton>().enabled = false;
            SpecialButton.GetComponent<UIButtonScale>().enabled = false;
        }
    }
	
	#endregion
	
}
