/*
 * Uses the Character on this object when none is assigned in the inspector, and checks each frame
 * whether it is idle.
 */
using UnityEngine;

public class Minion : MonoBehaviour
{
	public Character _currentCharacter;
	
	void Start()
	{
		if (_currentCharacter == null)
		{
			_currentCharacter = transform.GetComponent<Character>();
		}
	}
	
	void Update()
	{
		if (_currentCharacter)
		{
			if (_currentCharacter.GetCurrentState() == _currentCharacter.StateIdle)
			{
				
			}
		}
	}
	
	Character GetNearestCharacter()
	{
		return null;
	}
}
