/*
 * Fades one or more AudioSources toward a target volume: zero when its sound category is muted,
 * and Volume otherwise. Mute, UnMute and UpdateVolumes set the target and mark the control for
 * updating, optionally jumping there at once. Update then eases each source toward the target
 * using SoundManager.RealDeltaTime until all are within 0.0001.
 */
using UnityEngine;

public class SoundVolumeControl : MonoBehaviour 
{
    public SoundType Type
    {
        get { return m_type; }
        // Changing the type immediately reapplies that category's enabled flag.
        set { m_type = value; UpdateVolumes(true); }
    }
	
	private SoundType m_type;
	public AudioSource[] SourcesToConsider;

	public float Damping = 10;

	public float Volume = 1;
	/// <summary>
	/// Starting at -1 makes the first Update see a change in Volume and start a pass.
	/// </summary>
	private float m_lastVolume = -1;
	
	private bool m_updating = false;

    public bool Muted{ get; private set; }
    
	void Awake()
	{
		if (SourcesToConsider == null || SourcesToConsider.Length == 0)
		{
			SourcesToConsider = GetComponents<AudioSource>();
		}
	
		if (!SoundManager.GetSoundTypeEnabled(Type))
		{
			Mute(true);
		}
		else
		{
			UnMute(true);
		}
	}
	
	void Update()
	{
		if (Volume != m_lastVolume)
		{
			m_lastVolume = Volume;
			m_updating = true;
		}
		
		if (m_updating)
		{
			m_updating = false;
			foreach (AudioSource audioSource in SourcesToConsider)
			{
                float volume;
                if (Muted)
                {
                    volume = 0;
                }
                else
                {
                    volume = Volume;
                }

				// Moves the fraction Damping × RealDeltaTime of the remaining gap each frame. With
				// Damping 10 and a 0.016 s frame, a source at 0 heading to 1 reaches 0.16; a
				// fraction of 1 or more jumps straight to the target.
				audioSource.volume = Mathf.Lerp(audioSource.volume, volume, Damping * SoundManager.RealDeltaTime);
				
				// Stays in updating mode while any source is more than 0.0001 from its target.
				if (Mathf.Abs(volume - audioSource.volume) > 0.0001f)
				{
					m_updating = true;
				}
			}
		}
	}

    public void UpdateVolumes(bool p_immediate = false)
    {
        if (SoundManager.GetSoundTypeEnabled(Type))
        {
            UnMute(p_immediate);
        }
        else
        {
            Mute(p_immediate);
        }
    }

	public void UnMute(bool p_immediate = false)
	{
		if (p_immediate)
		{
			foreach (AudioSource audioSource in SourcesToConsider)
			{
				audioSource.volume = Volume;
			}
		}
		
		Muted = false;
		m_updating = true;
	}
	
	public void Mute(bool p_immediate = false)
	{
		if (p_immediate)
		{
			foreach (AudioSource audioSource in SourcesToConsider)
			{
				audioSource.volume = 0;
			}
		}

        Muted = true;
		m_updating = true;
	}
}
