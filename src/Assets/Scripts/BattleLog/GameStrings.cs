using System.Collections.Generic;

/// <summary>
/// The names the HUD, pause menu and battle log show: localization keys and sprite/animation names,
/// looked up as GameStrings.For[hero], GameStrings.For[stars], GameStrings.For[stat].
/// </summary>
public class GameStrings
{
    public class HeroStrings
    {
        public string HeroName;
        public string HeroDescription;
        public string Special1Sprite;
        public string Special2Sprite;
        public string Special1BattleLogSprite;
        public string Special2BattleLogSprite;
        public string AnimationSpecial1;
        public string AnimationSpecial2;
        public string AnimationIdle;

        public HeroStrings(string p_hero)
        {
            HeroName = "heroName_" + p_hero;
            HeroDescription = "heroDescription_" + p_hero;
            Special1Sprite = "hud_" + p_hero + "_special_01";
            Special2Sprite = "hud_" + p_hero + "_special_02";
            Special1BattleLogSprite = p_hero + "_special_01";
            Special2BattleLogSprite = p_hero + "_special_02";
            AnimationSpecial1 = p_hero + "_special_01";
            AnimationSpecial2 = p_hero + "_special_02";
            AnimationIdle = p_hero + "_idle";
        }
    }

    public static readonly GameStrings For = new GameStrings();

    private readonly Dictionary<Character.CharacterName, HeroStrings> m_heroes = new Dictionary<Character.CharacterName, HeroStrings>
    {
        { Character.CharacterName.Mordecai, new HeroStrings("mordecai") },
        { Character.CharacterName.Rigby, new HeroStrings("rigby") }
    };

    public HeroStrings this[Character.CharacterName p_hero]
    {
        get { return m_heroes[p_hero]; }
    }

    /// <summary>
    /// Sprite of one star of the rating: lit for One and above, empty for Zero.
    /// </summary>
    public string this[NumberStars p_stars]
    {
        get { return p_stars > NumberStars.Zero ? "star_on" : "star_off"; }
    }

    /// <summary>
    /// Icon of a stat, e.g. "icon_strength".
    /// </summary>
    public string this[StatName p_stat]
    {
        get { return "icon_" + p_stat.ToString().ToLower(); }
    }
}
