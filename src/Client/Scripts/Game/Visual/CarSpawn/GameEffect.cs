/*
 * Self-destructing effect: Start calls Reset, which can move the object once under the game's
 * effects root. Reset then schedules the object's destruction after the longest particle or audio
 * time.
 */
using UnityEngine;

public class GameEffect : MonoBehaviour {
	
	public float 	DestructExtraTime;
	public bool 	MoveToEffects;
	private bool 	moved;
	
	private void Start () {
		Reset();
	}

	public void Reset () {
		if (MoveToEffects && !moved)
			if (GameController.Instance.EffectsRoot)
			{
				transform.parent = GameController.Instance.EffectsRoot.transform;
				moved = true;
			}
		
		float longestLife = 0f;
		float longestStart = 0f;
		
		ParticleSystem[] subEffects = GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem subEffect in subEffects) {
			if (subEffect.duration > longestLife)
				longestLife = subEffect.duration;
			if (subEffect.startLifetime > longestStart)
				longestStart = subEffect.startLifetime;
		}
		
		// The total is the extra time plus the largest duration and the largest start lifetime,
		// each taken separately across all child systems, including inactive ones. For example,
		// 0.5 + 2 + 1.5 = 4 seconds. A longer audio clip replaces the total.
		float totalDuration = DestructExtraTime;
		totalDuration += longestLife;
		totalDuration += longestStart;
		
		//if our clip is longer then take that duration as the total time.
		if (audio != null && audio.clip != null)
			if (audio.clip.length > totalDuration)
				totalDuration = audio.clip.length;
		
		Destroy(gameObject, totalDuration);
	}
}
