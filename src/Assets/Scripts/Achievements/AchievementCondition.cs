using UnityEngine;

/*
 * This class is to be extended by any type of achievements.
 * To create a new achievement, simply extend this class. You don't have to mess with any other code.
 * (PS - Remember to create a prefab for your new achievement!)
 * 
 */
public abstract class AchievementCondition : MonoBehaviour {
		protected Achievement _achievementID;
		protected bool _achieved;
		protected string _badgeName;
		protected string _badgeIcon;
		public Achievement AchievementID {
			get { return _achievementID; }
		}
		public bool Achieved {
			get { return _achieved; }
		}
		public string BadgeName {
			get { return _badgeName; }
		}
		public string BadgeIcon {
			get { return _badgeIcon; }
		}
		
		[ContextMenu("Unlock Achievement")]
		protected void AchievementUnlocked() {
				_achieved = true;
				GameEventController.FireEvent(GameEventType.AchievementUnlocked, this);
				gameObject.SetActive(false);
		}
		/// <summary>
		/// Any achievement not listed maps to 0.
		/// </summary>
		public static int AchievementIDToCNID(Achievement p_achiev) {
				switch(p_achiev) {
				case Achievement.StopMessingWithIt:
						return 200;
				case Achievement.ReadyForAction:
						return 201;
				case Achievement.TheBiggerTheyAre:
						return 202;
				case Achievement.AwesomeAutumn:
						return 203;
				case Achievement.UnhappyHolidays:
						return 204;
				case Achievement.WickedWinter:
						return 205;
				case Achievement.Prankmasters:
						return 206;
				default:
						return 0;
				}
		}
		/// <summary>
		/// Subclasses decide from the event parameters whether to call AchievementUnlocked.
		/// </summary>
		protected abstract void AchievementCheck(System.Object[] p_params);
}
