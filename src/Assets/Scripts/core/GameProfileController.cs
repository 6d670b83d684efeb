using UnityEngine;

/// <summary>
/// The profile of the running game: its data, its sound settings and its saving.
/// </summary>
public class GameProfileController
{
	private GameProfile m_data;

	private GameProfileController()
	{
	}

	public static GameProfileController Instance
	{
		get { return Singleton<GameProfileController>.Instance; }
	}

	/// <summary>
	/// The profile; a new reset one is made when there is none (at start, or after Data = null).
	/// </summary>
	public GameProfile Data
	{
		get
		{
			if (m_data == null)
			{
				m_data = ScriptableObject.CreateInstance<GameProfile>();
				m_data.Reset();
			}
			return m_data;
		}
		set { m_data = value; }
	}

	public bool Sound
	{
		get { return Data.Sound; }
		// Also switches effect sounds in SoundManager; assigning Data.Sound directly leaves
		// SoundManager unchanged.
		set
		{
			Data.Sound = value;
			SoundManager.SetSoundTypeEnabled(SoundType.Effect, value);
		}
	}

	public bool Music
	{
		get { return Data.Music; }
		// Also switches music in SoundManager; assigning Data.Music directly leaves SoundManager
		// unchanged.
		set
		{
			Data.Music = value;
			SoundManager.SetSoundTypeEnabled(SoundType.Music, value);
		}
	}

	public bool VoiceOvers
	{
		// Read-only here; no sound type is switched for voice-overs.
		get { return Data.VoiceOvers; }
	}

	public void SaveProfile(bool p_forced)
	{
		CNProfileController.Instance.SaveUserInformation(p_forced);
	}
}
