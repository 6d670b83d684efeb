/*
 * A ScriptableObject asset of plain hero stat values, plus a serializable list of LevelUpStat
 * entries that each pair a StatName with an integer amount.
 */
using UnityEngine;

public class FakeHeroStats : ScriptableObject
{
    public float Health;
    public int Strength;
    public int Defense;
    public float Speed;
    public float Range;

    public LevelUpStat[] LevelUpStats;

    [System.Serializable]
    public class LevelUpStat
    {
        public StatName Stat;
        public int Value;
    }
}
