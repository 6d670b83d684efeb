/*
 * A serializable ScriptableObject asset holding a character's starting stats in m_InitialStats and
 * an array of per-level BaseStats in m_LevelUpStats. Each property reads and writes straight
 * through to the matching field of m_InitialStats, so assigning Health or any other property
 * changes the initial stats held by this asset. None of the properties read or write
 * m_LevelUpStats.
 */
using UnityEngine;

[System.Serializable]
public class CharacterStats : ScriptableObject
{
    /// <summary>
    /// Must be assigned before any property is used, since every accessor dereferences it.
    /// </summary>
    public BaseStats m_InitialStats;
    public BaseStats[] m_LevelUpStats;

    #region Variables
    public float Health
    {
        get { return m_InitialStats.m_health; }
        set { m_InitialStats.m_health = value; }
    }
    public float Strength
    {
        get { return m_InitialStats.m_strength; }
        set { m_InitialStats.m_strength = value; }
    }
    public int Defense
    {
        get { return m_InitialStats.m_defense; }
        set { m_InitialStats.m_defense = value; }
    }
    public float Speed
    {
        get { return m_InitialStats.m_speed; }
        set { m_InitialStats.m_speed = value; }
    }
    public float AttackSpeed
    {
        get { return m_InitialStats.m_attackSpeed; }
        set { m_InitialStats.m_attackSpeed = value; }
    }
    public float Range
    {
        get { return m_InitialStats.m_range; }
        set { m_InitialStats.m_range = value; }
    }
    public int Xp {
        get { return m_InitialStats.m_xp; }
        set { m_InitialStats.m_xp = value; }
    }
    public int RewardXp
    {
        get { return m_InitialStats.m_rewardXp; }
        set { m_InitialStats.m_rewardXp = value; }
    }
    public int RewardScore
    {
        get { return m_InitialStats.m_rewardScore; }
        set { m_InitialStats.m_rewardScore = value; }
    }
    public int Cooldown
    {
        get { return m_InitialStats.m_cooldown; }
        set { m_InitialStats.m_cooldown = value; }
    }
    #endregion
}
