/// <summary>
/// Logic to map LevelName to the scene name
/// </summary>
public static class LevelNamesExtensions
{
	/// <summary>
	/// Return the scene name for p_level.
	/// </summary>
	/// <param name="p_level">Valid values of LevelName enum.</param>
	public static string GetSceneName(this LevelName p_level)
	{
		// Any value not listed maps to a placeholder that matches no scene.
		switch (p_level)
		{
			case LevelName.Fall_1_1:
				return "fall_1.1";
			case LevelName.Fall_1_2:
				return "fall_1.2";
			case LevelName.Fall_1_3:
				return "fall_1.3";
			case LevelName.Fall_1_4:
				return "fall_1.4";
			case LevelName.Winter_2_1:
				return "winter_2.1";
			case LevelName.Winter_2_2:
				return "winter_2.2";
			case LevelName.Winter_2_3:
				return "winter_2.3";
			case LevelName.Winter_2_4:
				return "winter_2.4";
			default:
				return "<INVALID SCENE NAME>";
		}
	}

	/// <summary>
	/// Supply the valid scene name to return a LevelName value.
	/// </summary>
	/// <param name="p_sceneName">Valid scene name.</param>
	public static LevelName GetLevelName(this string p_sceneName)
	{
		// Unknown or null names fall back to Fall_1_1, so a misspelled scene scores as that level.
		switch (p_sceneName)
		{
			case "fall_1.1":
				return LevelName.Fall_1_1;
			case "fall_1.2":
				return LevelName.Fall_1_2;
			case "fall_1.3":
				return LevelName.Fall_1_3;
			case "fall_1.4":
				return LevelName.Fall_1_4;
			case "winter_2.1":
				return LevelName.Winter_2_1;
			case "winter_2.2":
				return LevelName.Winter_2_2;
			case "winter_2.3":
				return LevelName.Winter_2_3;
			case "winter_2.4":
				return LevelName.Winter_2_4;
			default:
				return LevelName.Fall_1_1;
		}
	}
}
