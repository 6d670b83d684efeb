/*
 * Holds one attack's settings as a ScriptableObject asset. These are its kind and damage values,
 * an effect with its duration and intensity, engage chances per kind of target (each 1 by
 * default), and the prefabs it shoots or summons.
 */
using UnityEngine;

/// <summary>
/// An attack: its damage, reach, timing, effect and what it shoots or summons.
/// </summary>
public class AttackData : ScriptableObject
{
    public enum Type
    {
        MELEE,
        RANGED
    }

    public enum Effect
    {
        NONE,
        SLOW,
        INVINCIBLE,
        SUMMON
    }

    public Type AttackType;
    public float Damage;
    public float Area;
    public float Range;
    public float Speed = 1f;
    public float Cooldown;

    public Effect AttackEffect;
    public float EffectDurationTime;
    public float AttackEffectIntensity;

    public float EngageChanceBase = 1f;
    public float EngageChanceBoss = 1f;
    public float EngageChanceHero = 1f;
    public float EngageChanceMinion = 1f;
    public float EngageChanceTower = 1f;

    public GameObject ProjectilePrefab;
    public GameObject SummonPrefab;
    public int SummonQuantity;
    public float SummonDelay;
}
