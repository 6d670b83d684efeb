/// <summary>
/// One bit per achievement; the profile holds the acquired ones OR-ed together.
/// </summary>
[System.Flags]
public enum Achievement
{
	None = 0,
	StopMessingWithIt = 1,
	ReadyForAction = 2,
	TheBiggerTheyAre = 4,
	AwesomeAutumn = 8,
	UnhappyHolidays = 16,
	WickedWinter = 32,
	/// <summary>
	/// Values are powers of two; a new one would take 128.
	/// </summary>
	Prankmasters = 64
}
