/*
 * Configures the AudioSource on its object from a sound table entry. In Awake it can find the key
 * by matching the clip and can add a SoundVolumeControl, then copies clip, type and volume.
 * SoundManager.UpdateVolumes calls UpdateVolumes to keep the control's target volume equal to the
 * table's.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[ExecuteInEditMode]
public class SoundSettingsFromTable : MonoBehaviour 
{

	public string KeyInTable;

    public bool AutoFindKey = false;
    public bool AutoAddVolumeControl = false;

    private AudioSource m_source;
    private SoundVolumeControl m_volumeControl;

    public void UpdateVolumes(bool p_immediate = false)
    {
        // KeyInTable must name an existing entry; an unknown key leaves item null, and reading
        // Volume then throws.
        SoundTableItem item = SoundManager.GetByKey(KeyInTable);
        if (m_volumeControl == null)
        {
            return;
        }

        m_volumeControl.Volume = item.Volume;

        // Sets the source at once only when its category is audible; otherwise the control keeps
        // fading it at zero.
        if (p_immediate && m_volumeControl.Muted == false)
        {
            m_source.volume = item.Volume;
        }
    }

    void Awake()
    {
        m_source = GetComponent<AudioSource>();
        m_volumeControl = GetComponent<SoundVolumeControl>();

        // The key is found from the clip only when none was set, taking the first table entry that
        // uses that clip.
        if (AutoFindKey && string.IsNullOrEmpty(KeyInTable) && m_source.clip != null)
        {
            SoundTableItem item = SoundManager.GetFirstByClip(m_source.clip);
            if (item != null)
            {
                KeyInTable = item.Key;
            }
        }

        if (AutoAddVolumeControl && m_volumeControl == null)
        {
            m_volumeControl = this.gameObject.AddComponent<SoundVolumeControl>(); 
        }

	    SoundTableItem tableItem = SoundManager.GetByKey(KeyInTable);
		m_source.clip = tableItem.Clip;

		// Without a volume control, the table volume goes straight onto the source and no category
		// mute applies.
		if (m_volumeControl != null)
        {
            m_volumeControl.Type = tableItem.Type;
            m_volumeControl.Volume = tableItem.Volume;

	        if (m_volumeControl.Muted == false)
	        {
				m_volumeControl.UnMute(true);
	        }
        }
        else
        {
            m_source.volume = tableItem.Volume;
        }
    }
}
