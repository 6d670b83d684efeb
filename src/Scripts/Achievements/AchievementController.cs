/*
 * Keeps one scene-wide achievement controller that records unlocked achievements as bit flags and
 * shows a popup for each new one. It is created lazily from a Resources prefab, collects its
 * AchievementCondition children in Start, and restores the unlocked mask from the game profile. An
 * AchievementUnlocked game event hands a condition to EventAchievementUnlocked, which saves the
 * new mask, reports the badge and queues the condition. The ShowAchievements coroutine then drains
 * that queue, calling ShowAchievement once every six seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementController : MonoBehaviour 
{

	public GameObject AchievementPopup;
	
	private GameObject m_UIRoot;

	private static AchievementController m_instance;

    /// <summary>
    /// On first read with no instance, loads the "AchievementController" prefab from Resources,
    /// instantiates it, renames it and activates it.
    /// </summary>
    public static AchievementController Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = ((GameObject) Instantiate(Resources.Load("AchievementController"))).GetComponent<AchievementController>();
				m_instance.name = "_AchievementController";
				m_instance.gameObject.SetActive(true);
			}
            return m_instance;
		}
	}

	/// <summary>
	/// Reading Instance is what creates the controller, so calling this makes it exist and register
	/// for unlock events.
	/// </summary>
	public static void Activate()
	{
		m_instance = AchievementController.Instance;
	}

	private AchievementCondition[] m_achievements;
	
	private Achievement m_achievementsAcquired;

    private Queue<AchievementCondition> m_newAchievementQueue;
    private bool m_showingAchievements;

	void Awake()
	{
		m_UIRoot = UICamera.mainCamera.gameObject;
        m_newAchievementQueue = new Queue<AchievementCondition>();

        // The handler is named by string, so this text must stay equal to the
        // EventAchievementUnlocked method name.
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.AchievementUnlocked, "EventAchievementUnlocked");

        m_showingAchievements = false;
	}
	
	void Start () 
	{
		m_instance = AchievementController.Instance;
		m_achievements = GetComponentsInChildren<AchievementCondition>(true);
		
		HashSet<Achievement> achievementTypes = new HashSet<Achievement>();
		
		bool allUnique = true;
		foreach (AchievementCondition condition in m_achievements)
		{
            // HashSet.Add returns false for a repeated ID, and because && short-circuits, IDs
            // after the first repeat are not added to the set.
            allUnique = allUnique && achievementTypes.Add(condition.AchievementID);
		}
		
		if (!allUnique)
		{
			Debug.Log("AchievementController has multiple achievements of the same type.");
		}
		
		// RemoveWhere returns how many entries it removed, so any count above zero means some
		// condition kept Achievement.None.
		if (achievementTypes.RemoveWhere((Achievement a) => { return a == Achievement.None; }) > 0)
		{
			Debug.Log("AchievementController has an achievement without a proper ID.");
		}
		
		m_achievementsAcquired = (Achievement)GameProfileController.Instance.Data.Achievements;
	}
	
	private void EventAchievementUnlocked(object[] p_params)
    {
	    if (p_params == null || p_params.Length < 1 || !(p_params[0] is AchievementCondition))
	    {
			return;
	    }
	    
	    AchievementCondition achievement = (AchievementCondition) p_params[0];

        // An ID is new when its bits are clear in the mask. With a mask of 0b0101 and an ID of
        // 0b0010 the AND is 0, so the mask becomes 0b0111 and is saved. A second event for the
        // same ID finds the bit set and does nothing.
        if ((m_achievementsAcquired & achievement.AchievementID) == 0)
        {
			//Then we have not gotten it yet!
			m_achievementsAcquired |= achievement.AchievementID;
	        GameProfileController.Instance.Data.Achievements = (int) m_achievementsAcquired;
	        GameProfileController.Instance.SaveProfile(false);

            CNGameTracking.SendBadge(AchievementCondition.AchievementIDToCNID(achievement.AchievementID).ToString());
            m_newAchievementQueue.Enqueue(achievement);

            // Starts the display coroutine only when none is running, because a running one will
            // reach this queued item.
            if (!m_showingAchievements)
            {
                StartCoroutine(ShowAchievements());
            }
        }
    }

    //This function grabs all the new achievement conditions, and
    //pops them up on the UI. There is only displayed for a very
    //brief period of time! Theoretically more than one could be
    //delivered per frame if several things happen at once, so use
    //a queue to handle all that.
    IEnumerator ShowAchievements()
    {
        // Each popup gets six seconds before the next is dequeued. Three unlocks in one frame
        // therefore appear at 0, 6 and 12 seconds, and the flag clears at 18.
        m_showingAchievements = true;

        while (Instance.m_newAchievementQueue.Count > 0)
        {
            ShowAchievement(Instance.m_newAchievementQueue.Dequeue());
            yield return new WaitForSeconds(6f);
        }

        m_showingAchievements = false;
    }

    private void ShowAchievement( AchievementCondition p_achievement )
    {
        GameObject popup = Instantiate(Instance.AchievementPopup) as GameObject;

        popup.transform.parent = Instance.m_UIRoot.transform;
        popup.transform.localScale = Instance.m_UIRoot.transform.localScale;

        Vector3 position = popup.transform.localPosition;
        popup.transform.localPosition = new Vector3( position.x, position.y, -500  ); 

        UISprite[] sprites = popup.GetComponentsInChildren<UISprite>(true);
        UILabel[] labels = popup.GetComponentsInChildren<UILabel>(true);

        // Index 1 is used because the search returns components in hierarchy order, so the
        // prefab's badge icon sprite and name label must each be the second one found.
        if (sprites.Length > 1)
        {
            sprites[1].spriteName = p_achievement.BadgeIcon;
        }

        if (labels.Length > 1)
        {
            labels[1].text = p_achievement.BadgeName;
        }

        popup.SetActive(true);

        // The popup is destroyed after seven seconds, one second after the next queued popup
        // appears.
        Destroy(popup, 7);
    }

    private struct BadgeDescription
    {
        public string BadgeIcon;    // Name of the sprite to use
        public string BadgeName;    // Text to display
    };
}
