using System;
using System.Text;
using UnityEngine;

/// <summary>
/// LevelDuration holds these by reference, so Array.Copy in UpdateProfile shares the objects rather
/// than their values.
/// </summary>
[Serializable]
public class EncapsulatedDouble {
	public double Value = 0.0f;
}


public class GameProfile : ScriptableObject {
	/// <summary>
	/// Reset stamps this; profiles copied in keep the ProfileVersion they carry.
	/// </summary>
	const double LatestProfileVersion = 1.1;
	
	/// <summary>
	/// The profile version.
	/// </summary>
	public double ProfileVersion = 1.0;
	
	/// <summary>
	/// The status of the tutorial.
	/// </summary>
	public Boolean TutorialComplete = false;
		
	/// <summary>
	/// The time of birth of the profile.
	/// </summary>
	public double BirthTime = 0d;
	
	/// <summary>
	/// The time when the profile was last reset.
	/// </summary>
	public double ResetTime = 0d;
	
	/// <summary>
	/// The time when the profile was copied.
	/// </summary>
	public double CopyTime = 0d;
	
	/// <summary>
	/// Indicates whether the sound are activated or not.
	/// </summary>
	public Boolean Sound = true;
	
	/// <summary>
	/// Indicates whether the music is activated or not.
	/// </summary>
	public Boolean Music = true;
	/// <summary>
	/// Indicates whether the voice-overs are activated or not.
	/// </summary>
	public Boolean VoiceOvers = true;
	
	/// <summary>
	/// Indicates the duration of the gameplay in seconds.
	/// </summary>
	public double PlayTime = 0d;
	
	/// <summary>
	/// Score for each level.
	/// </summary>
	public Int32[] Scores;

	/// <summary>
	/// Indicates if all missions were completed for each level.
	/// </summary>
	public Boolean[] CompletedAllMissions;
	
	/// <summary>
	/// Minions Killed For Each Level.
	/// </summary>
	public Int32[] MinionsKilled;
		
	/// <summary>
	/// Level finishing duration in seconds.
	/// </summary>
	public EncapsulatedDouble[] LevelDuration;
	
	/// <summary>
	/// The achievements.
	/// </summary>
	public Int32 Achievements;

	private void DebugLog(System.Object s) { 
		Debug.Log(s); 
	}
	
	/// <summary>
	/// Resets the profile to it's initial state.
	/// </summary>
	public void Reset() {
		DebugLog("[BEFORE RESET] " + this.ToString());
		DebugLog("Creating new Profile.");
		ResetTime = Time.time;
		base.name = "profile@" + ResetTime;
		ProfileVersion = LatestProfileVersion;
		TutorialComplete = false;
		PlayTime = 0.0d;
 		Scores = new Int32[Enum.GetValues(typeof(LevelName)).Length];
		CompletedAllMissions = new bool[Enum.GetValues(typeof(LevelName)).Length];
		MinionsKilled = new int[Enum.GetValues(typeof(LevelName)).Length];
		LevelDuration = new EncapsulatedDouble[Enum.GetValues(typeof(LevelName)).Length];
		for(int i = 0; i < LevelDuration.Length; i++) LevelDuration[i] = new EncapsulatedDouble();
		Achievements = 0;
		DebugLog("[AFTER RESET] " + this.ToString());
	}

	/// <summary>
	/// Copies into the existing arrays, which must be at least as long as p's. LevelDuration
	/// entries end up shared with p. BirthTime and ResetTime are kept.
	/// </summary>
	public void UpdateProfile(GameProfile p) {
		DebugLog("[UPDATE FROM] " + this.ToString());
		DebugLog("[UPDATE TO] " + p);
		CopyTime = Time.time;
		base.name = "profile@" + CopyTime;
		ProfileVersion = p.ProfileVersion;
		TutorialComplete = p.TutorialComplete;
		PlayTime = p.PlayTime;
		Sound = p.Sound;
		Music = p.Music;
		VoiceOvers = p.VoiceOvers;
		Array.Copy(p.Scores, Scores, p.Scores.Length);
		Array.Copy(p.MinionsKilled, MinionsKilled, p.MinionsKilled.Length);
		Array.Copy(p.LevelDuration, LevelDuration, p.LevelDuration.Length);
		Achievements = p.Achievements;
		// A null array on p gives a fresh all-false one. Otherwise an array is made only if this
		// has none, then p's values are copied in.
		if(p.CompletedAllMissions == null) {
			CompletedAllMissions = new bool[Enum.GetValues(typeof(LevelName)).Length];
		} else {
			CompletedAllMissions = CompletedAllMissions ?? new bool[Enum.GetValues(typeof(LevelName)).Length];
			Array.Copy(p.CompletedAllMissions, CompletedAllMissions, p.CompletedAllMissions.Length);
		}
		DebugLog("[UPDATE FINISHED] " + this.ToString());
	}

	
	public override String ToString() {
		StringBuilder sb = new StringBuilder();
		// The flags enum prints its names comma-separated, and these are split one per line.
		StringBuilder ach = new StringBuilder(((Achievement)Achievements).ToString());
		ach.Replace(", ", "\n");
		sb.AppendLine("PLAYER PROFILE: " + base.name);
		sb.Append("   - ").Append("ProfileVersion: ").AppendLine(ProfileVersion.ToString());
		sb.Append("   - ").Append("PlayTime: ").AppendLine(PlayTime.ToString());
		sb.Append("   - ").Append("TutorialComplete: ").AppendLine(TutorialComplete.ToString());
		sb.Append("   - ").Append("Sound: ").AppendLine(Sound.ToString());
		sb.Append("   - ").Append("Music: ").AppendLine(Music.ToString());
		sb.Append("   - ").Append("BirthTime: ").AppendLine(BirthTime.ToString());
		sb.Append("   - ").Append("ResetTime: ").AppendLine(ResetTime.ToString());
		sb.Append("   - ").Append("CopyTime: ").AppendLine(CopyTime.ToString());
		
		sb.AppendLine("SCORES: " + Scores.Length);
		for(int i=0;i<Scores.Length;i++) {
			sb.Append("   - ").Append("Scores[" + i + "]: ").AppendLine(Scores[i].ToString());	
		}
		
		if(CompletedAllMissions == null) {
			sb.Append("COMPLETED ALL MISSIONS: null");	
		} else {
			sb.AppendLine("COMPLETED ALL MISSIONS: " + CompletedAllMissions.Length);
			for(int i = 0; i < CompletedAllMissions.Length; i++) {
				sb.Append("   - ").Append("CompletedAllMissions[" + i + "]: ").AppendLine(CompletedAllMissions[i].ToString());	
			}
		}
		
		sb.AppendLine("MINIONS KILLED: " + MinionsKilled.Length);
		for(int i=0; i < MinionsKilled.Length; i++) {
			sb.Append("   - ").Append("MinionsKilled[" + i + "]: ").AppendLine(MinionsKilled[i].ToString());	
		}
		
		sb.AppendLine("LEVEL DURATION: " + LevelDuration.Length);
		for(int i=0;i<LevelDuration.Length;i++) {
			sb.Append("   - ").Append("LevelDuration[" + i + "]: ").AppendLine(LevelDuration[i].Value.ToString());
		}
		
		sb.AppendLine("ACHIEVEMENTS");
		sb.AppendLine(ach.ToString());
				
		return sb.ToString();
	}
	
	[ContextMenu("Print")]
	public void Print() {
		Debug.Log(ToString());
	}
}
