/*
 * Counts the listed characters that reach TargetLevel on level-up events, each one only once. For
 * each new one it reports a step to the base condition, and it completes the goal once every
 * listed character is counted.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpUntilLevel : VictoryCondition
{
	public List<Character.CharacterName> CharactersToLevelUp;
	public int TargetLevel;
	public int CharactersLeveled;
	private List<Character.CharacterName> m_leveled = new List<Character.CharacterName>();

	private void Awake()
	{
		GameEventController.RegisterForEvent(gameObject, GameEventType.LevelUp, "EventLevelUp");
	}

	private void EventLevelUp(object[] p_params)
	{
		Character hero = p_params[1] as Character;
		// The event's second parameter is the character. m_leveled skips repeats, so a character
		// that levels again still counts once.
		if (hero.CurrentLevel >= TargetLevel && CharactersToLevelUp.Contains(hero.SelfCharacterName) && !m_leveled.Contains(hero.SelfCharacterName))
		{
			m_leveled.Add(hero.SelfCharacterName);
			CharactersLeveled = m_leveled.Count;
			Advance(CharactersLeveled >= CharactersToLevelUp.Count);
		}
	}
}
