/// <summary>
/// Stars earned in a level.
/// </summary>
public enum NumberStars
{
	Error = -1,
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3
}
