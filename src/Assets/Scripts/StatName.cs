/// <summary>
/// The hero stats a level up can raise.
/// </summary>
public enum StatName
{
    Strength,
    Defense,
    Speed,
    Range,
    Health
}
