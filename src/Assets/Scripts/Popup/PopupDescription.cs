/*
 * Shows an info popup for one enemy type and pauses the game while it is open. Show picks the
 * first entry in Descriptions that matches the enemy, fills the labels from it, runs Localize on
 * every UILocalize under the popup and sets Time.timeScale to 0. ClosePopup closes the popup and
 * sets timeScale back to 1.
 */
using UnityEngine;

public class PopupDescription : MonoBehaviour 
{
    public UILabel Title;
    public UILabel Description;
    public UILabel Damage;
    public UILabel Range;
    public UILabel AttackSpeed;
    public UILabel Cooldown;
    public UILabel CooldownHealthLabel;
    public UISprite Icon;

    public string CooldownFieldID;
    public string HealthFieldID;

    public PopupControl Control;

    public PopupDescriptionInfo[] Descriptions;

    public void Show( Character.CharacterName enemyName, bool p_hasNext )
    {
        foreach( var info in Descriptions )
        {
            // Only the first match is used; with no match, the labels keep their previous text.
            if( enemyName == info.EnemyType )
            {
                SetInfo( info );
                break;
            }
        }
        
        // Includes inactive children and runs after SetInfo has written the new values.
        UILocalize[] localizes = this.GetComponentsInChildren<UILocalize>(true);
        
        foreach( UILocalize localize in localizes)
        {
            localize.Localize();
        }
        
        Time.timeScale = 0.0f;
    }

    private void SetInfo(PopupDescriptionInfo p_info)
	{
        Title.text = p_info.TitleID;
        Description.text = p_info.DescriptionID;
        Damage.text = p_info.DamageID;
        Range.text = p_info.RangeID;
        AttackSpeed.text = p_info.AttackSpeedID;
        Cooldown.text = p_info.CooldownID;
        Icon.spriteName = p_info.spriteName;
        // Caption for the last field: CooldownFieldID by default, HealthFieldID when
        // IsCooldownField is false.
        CooldownHealthLabel.text = p_info.IsCooldownField? CooldownFieldID : HealthFieldID;

        // Bosses hide both the caption and the cooldown value.
        if( p_info.IsBoss )
        {
            CooldownHealthLabel.gameObject.SetActive(false);
            Cooldown.gameObject.SetActive(false);
        }
	}
    
    private void ClosePopup()
    {
        PopupManager.Instance.ClosePopup();
        Time.timeScale = 1.0f;
    }

	[System.Serializable]
    public class PopupDescriptionInfo
    {
        public Character.CharacterName EnemyType;
        public string TitleID;
        public string DescriptionID;
        public string DamageID;
        public string RangeID;
        public string AttackSpeedID;
        public string CooldownID;
        public string spriteName;
        public bool IsBoss;
        public bool IsCooldownField = true;
    }
}
