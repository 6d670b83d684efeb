/*
 * Serializable set of unit stats whose public fields are also exposed through properties. The
 * properties read and write those fields directly, with no checks or clamping.
 */
using System;

/// <summary>
/// Serializable lets Unity store and edit these public fields inside any component that holds a
/// BaseStats.
/// </summary>
[Serializable]
public class BaseStats
{
	public float m_health;
	public float m_strength;
	public int m_defense;
	public float m_speed;
	public float m_attackSpeed;
	public float m_range;
	public int m_xp;
	public int m_rewardXp;
	public int m_rewardScore;
	public int m_cooldown;
	
	public float AttackSpeed
	{
		get { return m_attackSpeed; }
		set { m_attackSpeed = value; }
	}
	
	public int Defense
	{
		get { return m_defense; }
		set { m_defense = value; }
	}

	public float Health
	{
		get { return m_health; }
		set { m_health = value; }
	}
	
	public float Range
	{
		get { return m_range; }
		set { m_range = value; }
	}
	
	public float Speed
	{
		get { return m_speed; }
		set { m_speed = value; }
	}

	public float Strength
	{
		get { return m_strength; }
		set { m_strength = value; }
	}

	public int Xp
	{
		get { return m_xp; }
		set { m_xp = value; }
	}

	public int RewardXp
	{
		get { return m_rewardXp; }
		set { m_rewardXp = value; }
	}

	public int RewardScore
	{
		get { return m_rewardScore; }
		set { m_rewardScore = value; }
	}

	public int Cooldown
	{
		get { return m_cooldown; }
		set { m_cooldown = value; }
	}
}
