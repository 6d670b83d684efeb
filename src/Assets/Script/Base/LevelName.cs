/// <summary>
/// The levels of the game, in play order (profile arrays are indexed by it).
/// </summary>
public enum LevelName
{
	Fall_1_1,
	Fall_1_2,
	Fall_1_3,
	Fall_1_4,
	Winter_2_1,
	Winter_2_2,
	Winter_2_3,
	Winter_2_4
}
