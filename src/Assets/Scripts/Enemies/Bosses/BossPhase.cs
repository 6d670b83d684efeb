/*
 * Asset holding one boss phase's attacks, range, health threshold and action delay.
 */
using UnityEngine;

[System.Serializable]
public class BossPhase : ScriptableObject
{
    public AttackData[] AttackList;

    public float MaximumRange;

    public float HealthPercent;

    public float TimeBetweenActions;
}
