/*
 * Plays keyed sounds from a table through a pool of reusable AudioSource objects, and holds the
 * per-category enable flags that every volume control reads. Awake builds an uppercase-key lookup
 * from SoundTable, loads flags from the profile and fills the pool. PlaySound starts PlaySoundCR,
 * which takes a pooled source, names it with a unique ID and records it in
 * m_playingSoundsDictionary; SoundStoppage returns it to the pool when it ends. Callers keep the
 * returned ID to stop, pause, resume, restart or query the sound. Each frame, Update measures
 * unscaled time and pushes volumes, and LateUpdate resets the once-per-frame list and drops
 * destroyed sources.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[ExecuteInEditMode]
public class SoundManager : MonoBehaviour
{
    // The original idea was not to make this static,
    // but Awake is not even executed when the scene
    // is loaded from Android sometimes
    private static SoundManager _instance;

    [SerializeField]
    private bool _musicEnabled;

    [SerializeField]
    private bool _effectsEnabled;

    [SerializeField]
    private bool _voiceOverEnabled;

    [SerializeField]
    private bool _uiSoundsEnabled;

    public bool DynamicPool = false;
    public SoundTableCategory[] SoundTable;

    /// <summary>
    /// Creates the manager from the "SoundManager" Resources prefab when no instance exists; Awake
    /// on a manager already in the scene also claims _instance.
    /// </summary>
    private static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = ((GameObject)Instantiate(Resources.Load("SoundManager"))).GetComponent<SoundManager>();
                _instance.name = "_SoundManager";
            }

            return _instance;
        }
    }

    private Queue<SoundVolumeControl> m_soundPool;
    public int SoundPoolSize = 10;

    /// <summary>
    /// Items started with p_oncePerFrame during the current frame. LateUpdate clears the list so
    /// the same item can play again next frame.
    /// </summary>
    private List<SoundTableItem> m_playingThisFrame;


    /// <summary>
    /// Static and keyed by the uppercased table key, so GetByKey works without Instance, but only
    /// after some manager's Awake has filled it.
    /// </summary>
    private static Dictionary<string, SoundTableItem> m_tableDictionary;
    /// <summary>
    /// Maps a source ID such as "audio_HIT_12" to the pooled AudioSource playing it. Entries leave
    /// through SoundStoppage or LateUpdate.
    /// </summary>
    private Dictionary<string, AudioSource> m_playingSoundsDictionary;
    private Dictionary<string, Transform> m_3dSoundPositions;

    /// <summary>
    /// Counter appended to source IDs; PlaySound keeps it between 1 and 999.
    /// </summary>
    private static int m_audioId = 0;

    /// <summary>
    /// Unscaled seconds since the previous Update, used by SoundVolumeControl so fades keep moving
    /// while Time.timeScale is zero.
    /// </summary>
    public static float RealDeltaTime = 0;
    private float m_lastRealTime = 0;

    public static bool MusicEnabled
    {
        get { return GetSoundTypeEnabled(SoundType.Music); }
    }

    public static bool EffectsEnabled
    {
        get { return GetSoundTypeEnabled(SoundType.Effect); }
    }

    public static bool VoiceOverEnabled
    {
        get { return GetSoundTypeEnabled(SoundType.VoiceOver); }
    }

    public static bool UISoundsEnabled
    {
        get { return GetSoundTypeEnabled(SoundType.UI); }
    }


    /// <summary>
    /// Any SoundType not listed here reads as disabled.
    /// </summary>
    public static bool GetSoundTypeEnabled(SoundType p_type)
    {
        switch (p_type)
        {
            case SoundType.Effect:
                return Instance._effectsEnabled;
            case SoundType.Music:
                return Instance._musicEnabled;
            case SoundType.VoiceOver:
                return Instance._voiceOverEnabled;
            case SoundType.UI:
                return Instance._uiSoundsEnabled;
        }

        return false;
    }

    /// <summary>
    /// Only stores the flag; volumes change on the next UpdateVolumes call, which Update makes
    /// every frame.
    /// </summary>
    public static void SetSoundTypeEnabled(SoundType p_type, bool p_enabled)
    {
        switch (p_type)
        {
            case SoundType.Effect:
                Instance._effectsEnabled = p_enabled;
                break;
            case SoundType.Music:
                Instance._musicEnabled = p_enabled;
                break;
            case SoundType.VoiceOver:
                Instance._voiceOverEnabled = p_enabled;
                break;
		    case SoundType.UI:
			    Instance._uiSoundsEnabled = p_enabled;
			    break;
        }
    }

    public static void UpdateVolumes(bool p_immediate = false)
    {
        // FindObjectsOfType scans the loaded scene for every matching component on each call. Each
        // one re-reads its category flag, and NGUI's own sound volume is then switched between 0
        // and 1 by the UI flag.
        foreach (SoundVolumeControl volumeControl in FindObjectsOfType(typeof(SoundVolumeControl)))
        {
            volumeControl.UpdateVolumes(p_immediate);
        }

        foreach (SoundSettingsFromTable fromTable in FindObjectsOfType(typeof(SoundSettingsFromTable)))
        {
            fromTable.UpdateVolumes(p_immediate);
        }

        //NGUI Special case
        if (GetSoundTypeEnabled(SoundType.UI))
        {
            NGUITools.soundVolume = 1;
        }
        else
        {
            NGUITools.soundVolume = 0;
        }
    }

    public static SoundTableItem GetFirstByClip(AudioClip p_clip)
    {
        for (int i = 0; i < Instance.SoundTable.Length; ++i)
        {
            for (int j = 0; j < Instance.SoundTable[i].Sounds.Length; ++j)
            {
                SoundTableItem item = Instance.SoundTable[i].Sounds[j];
                if (item.Clip == p_clip)
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Lookup is case-insensitive because both stored and requested keys are uppercased. An unknown
    /// key gives null, and a null key throws on ToUpper.
    /// </summary>
    public static SoundTableItem GetByKey(string p_key)
    {
        SoundTableItem item = null;
        m_tableDictionary.TryGetValue(p_key.ToUpper(), out item);

        return item;
    }

    void Awake()
    {
        // _instance must be set first. Pool items created below run SoundVolumeControl.Awake,
        // which calls GetSoundTypeEnabled through Instance and would otherwise load a second
        // manager.
        _instance = this;
         
        m_tableDictionary = new Dictionary<string, SoundTableItem>();
        m_playingSoundsDictionary = new Dictionary<string, AudioSource>();
        m_3dSoundPositions = new Dictionary<string, Transform>();

        for (int i =0; i < SoundTable.Length; ++i)
        {
            for (int j = 0; j < SoundTable[i].Sounds.Length; ++j)
            {
                SoundTableItem item = SoundTable[i].Sounds[j];
                // Dictionary.Add throws if two table entries share a key after uppercasing.
                m_tableDictionary.Add(item.Key.ToUpper(), item);
            }
        }

        // Attempt to load settings from profile
        LoadGameProfileConfig();

        // Profile flags are loaded before the pool is built, so each new SoundVolumeControl starts
        // muted or unmuted accordingly.
        m_soundPool = new Queue<SoundVolumeControl>();

        for (int i = 0; i < SoundPoolSize; ++i)
        {
            m_soundPool.Enqueue(CreateAvailableAudio());
        }

        m_playingThisFrame = new List<SoundTableItem>();

        m_lastRealTime = Time.realtimeSinceStartup;
    }

    private SoundVolumeControl CreateAvailableAudio()
    {
        GameObject pool_item = new GameObject("available_audio");
        pool_item.transform.parent = this.transform;
        pool_item.transform.localPosition = Vector3.zero;

        // AddComponent runs SoundVolumeControl.Awake at once, while no AudioSource exists yet, so
        // the array assigned next replaces the empty one it found.
        SoundVolumeControl volumeControl = pool_item.AddComponent<SoundVolumeControl>();
        volumeControl.SourcesToConsider = new AudioSource[1];
        volumeControl.SourcesToConsider[0] = pool_item.AddComponent<AudioSource>();
        volumeControl.SourcesToConsider[0].minDistance = 0.6f;
        return volumeControl;
    }

    private void LoadGameProfileConfig()
    {
        _musicEnabled = GameProfileController.Instance.Data.Music;
        _effectsEnabled = GameProfileController.Instance.Data.Sound;
        _voiceOverEnabled = GameProfileController.Instance.VoiceOvers;
    }

    void Start()
    {
        UpdateVolumes();
    }

    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so this delta stays positive while the game
        // is paused.
        RealDeltaTime = Time.realtimeSinceStartup - m_lastRealTime;
        m_lastRealTime = Time.realtimeSinceStartup;
        UpdateVolumes();
    }

    void UpdateIntros()
    {
        foreach (KeyValuePair<string, AudioSource> entry in m_playingSoundsDictionary)
        {
            if (!entry.Value.isPlaying)
            {
                // Recovers the table key from a source ID by taking the text between the first and
                // last underscore, so "audio_BIG_HIT_7" gives "BIG_HIT".
                string key = entry.Key.Substring(entry.Key.IndexOf('_') + 1, entry.Key.LastIndexOf('_') - entry.Key.IndexOf('_') - 1);
                SoundTableItem item = GetByKey(key);

                if (item == null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(item.FollowedBy))
                {
                    item = GetByKey(item.FollowedBy);

                    AudioSource audioSource =  entry.Value;
                    SetAudioSource(audioSource, item );
                    audioSource.Stop();
                    audioSource.Play();
                }
            }
        }
    }

    void SetAudioSource(AudioSource p_source, SoundTableItem p_item )
    {
        p_source.clip = p_item.Clip;
        p_source.loop = p_item.Loop;
        p_source.volume = p_item.Volume;
   
        p_source.minDistance = p_item.MinDistance;
    }

    void LateUpdate()
    {
        if (m_playingThisFrame.Count > 0)
        {
            m_playingThisFrame.Clear();
        }

        foreach (KeyValuePair<string, Transform> entry in m_3dSoundPositions)
        {
            AudioSource value = null;
            m_playingSoundsDictionary.TryGetValue(entry.Key, out value);
            if (value != null)
            {
                if ((entry.Value == null) || (!entry.Value.gameObject.activeInHierarchy))
                {
                    SoundStoppage(value);
                    // SoundStoppage removes this entry from the dictionary being enumerated, which
                    // would invalidate the enumerator, so the loop ends after one stoppage and
                    // other entries wait for a later frame.
                    break;
                }
                
                value.transform.position = entry.Value.position;
            }
        }

        foreach (KeyValuePair<string, AudioSource> entry in m_playingSoundsDictionary)
        {
            // A source parented under an object that has since been destroyed compares equal to
            // null here. For the same enumerator reason, only one such entry is removed per frame.
            if (entry.Value == null)
            {
                m_playingSoundsDictionary.Remove(entry.Key);
                break;
            }
        }
    }

    IEnumerator PlaySoundCR(string p_key, bool p_oncePerFrame, Transform p_parentPosition, float p_speed)
    {
        SoundTableItem item = GetByKey(p_key);
        if (item == null)
        {
            yield break;
        }

        // With DynamicPool, the pool grows by one source when empty. Otherwise the request is
        // dropped, and the ID PlaySound returns never appears in the dictionary.
        if (m_soundPool.Count == 0)
        {
            if (DynamicPool)
            {
                m_soundPool.Enqueue(CreateAvailableAudio());
            }
            else
            {
                yield break;
            }            
        }

        if (p_oncePerFrame)
        {
            if (m_playingThisFrame.Contains(item))
            {
                yield break;
            }

            m_playingThisFrame.Add(item);
        }

        SoundVolumeControl volumeControl = m_soundPool.Dequeue();

		volumeControl.Type = item.Type;
        volumeControl.Volume = item.Volume;

        AudioSource source  = volumeControl.SourcesToConsider[0];

        SetAudioSource( source, item );
        source.pitch = p_speed;

        // This runs inside StartCoroutine before PlaySound returns, so m_audioId has not changed
        // and the name equals the ID PlaySound hands back.
        source.gameObject.name = GetSourceID(p_key);

        if (p_parentPosition != null)
        {
            // Parenting to the given transform makes the sound follow it; SoundStoppage moves it
            // back under the manager.
            source.transform.parent = p_parentPosition;
            source.transform.localPosition = Vector3.zero;
        }

        m_playingSoundsDictionary.Add(source.gameObject.name, source);

        source.Stop();

        // Playback time in seconds at this pitch: a 3 second clip at speed 1.5 lasts 2 seconds.
        float itemLength = item.Clip.length / p_speed;

        if (string.IsNullOrEmpty(item.FollowedBy))
        {
            source.Play();
            volumeControl.UpdateVolumes(true);

            // Looping sounds keep their source until StopSound. Others return to the pool once
            // their length has passed.
            if (!item.Loop)
            {
                yield return new WaitForSeconds(itemLength);
                SoundStoppage(source);
            }
        }
        else
        {
            //Need to schedule if verse or followed by exists
            string followKey = item.FollowedBy;
            // A FollowedBy item needs a second source. It is taken from the pool, which grows when
            // empty regardless of DynamicPool, is named with the same counter value, and is
            // registered under the follow key.
            item = GetByKey(followKey);

            if (item == null)
            {
				yield break;
            }

            if (m_soundPool.Count == 0)
            {
                m_soundPool.Enqueue(CreateAvailableAudio());
            }

            if (p_oncePerFrame)
            {
                if (m_playingThisFrame.Contains(item))
                {
                    yield break;
                }

                m_playingThisFrame.Add(item);
            }

            volumeControl.UpdateVolumes(true);

            volumeControl = m_soundPool.Dequeue();

			volumeControl.Type = item.Type;
            volumeControl.Volume = item.Volume;

            AudioSource followSource = volumeControl.SourcesToConsider[0];
            followSource.clip = item.Clip;
            followSource.loop = item.Loop;

            followSource.gameObject.name = GetSourceID(followKey);

            m_playingSoundsDictionary.Add(followSource.gameObject.name, followSource);

            followSource.Stop();

            volumeControl.UpdateVolumes(true);

            // Both starts are scheduled on the audio DSP clock, so the follow clip begins exactly
            // when the first ends, with no gap from frame timing.
            source.PlayScheduled(AudioSettings.dspTime);
            source.SetScheduledEndTime(AudioSettings.dspTime + itemLength);

            followSource.PlayScheduled(AudioSettings.dspTime + itemLength);

            // After the first clip's length, its source goes back to the pool. A non-looping
            // follow clip is released after its own length divided by its source's pitch.
            yield return new WaitForSeconds(itemLength);
            SoundStoppage(source);

            if (!item.Loop)
            {
                yield return new WaitForSeconds(item.Clip.length / followSource.pitch);
                SoundStoppage(followSource);
            }
        }
    }

    public static string PlaySound(string p_key, bool p_oncePerFrame = false, Transform p_parentPosition = null, float p_speed = 1)
    {
        // Wraps before reaching 1000, so after 999 the next ID uses 1.
        if (m_audioId + 1 >= 1000)
        {
            m_audioId = 0;
        }

        m_audioId++;


        Instance.StartCoroutine(Instance.PlaySoundCR(p_key, p_oncePerFrame, p_parentPosition, p_speed));
        return GetSourceID(p_key);
    }

    private static string GetSourceID(string p_key)
    {
        return "audio_" + p_key + "_" + m_audioId;
    }

    /// <summary>
    /// Stops the source, drops it from both dictionaries under its current name, then resets its
    /// name, parent and position before requeueing it. A null source is ignored.
    /// </summary>
    void SoundStoppage(AudioSource p_source)
    {
        if (p_source == null)
        {
            return;
        }

        p_source.Stop();
        m_playingSoundsDictionary.Remove(p_source.gameObject.name);

        m_3dSoundPositions.Remove(p_source.gameObject.name);

        p_source.gameObject.name = "available_audio";
        p_source.transform.parent = this.transform;
        p_source.transform.localPosition = Vector3.zero;
        SoundVolumeControl volumeControl = p_source.GetComponent<SoundVolumeControl>();
        m_soundPool.Enqueue(volumeControl);
    }

    private IEnumerator StopSoundCR(string p_key)
    {
        AudioSource source = null;
        m_playingSoundsDictionary.TryGetValue(p_key, out source);

        if (source != null)
        {
            source.Stop();

            // Only looping sources are released here. A stopped one-shot is still released by its
            // PlaySoundCR when the wait ends.
            if (source.loop)
            {
                SoundStoppage(source);
            }
        }
                
        yield break;
    }

    public static void StopSound(string p_key)
    {
        Instance.StartCoroutine(Instance.StopSoundCR(p_key));
    }

    /// <summary>
    /// Returns false for an unknown or released ID, and also for a registered source that is paused
    /// or stopped.
    /// </summary>
    public static bool IsPlaying(string p_key)
    {
        AudioSource source = null;
        Instance.m_playingSoundsDictionary.TryGetValue(p_key, out source);
        if (source == null)
        {
            return false;
        }

        return source.isPlaying;
    }

    public static void PauseAllSounds()
    {
        foreach (KeyValuePair<string, AudioSource> entry in Instance.m_playingSoundsDictionary)
        {
            if (entry.Value != null && entry.Value.isPlaying)
            {
                // StartCoroutine runs these short coroutines to their yield break immediately, so
                // each pause happens inside this loop; pausing does not change the dictionary.
                Instance.StartCoroutine(Instance.PauseSoundCR(entry.Key));
            }
        }
    }

    private IEnumerator PauseSoundCR(string p_key)
    {
        AudioSource source = null;
        m_playingSoundsDictionary.TryGetValue(p_key, out source);

        if (source != null)
        {
            source.Pause();
        }

        yield break;
    }

    public static void ResumeAllSounds()
    {
        foreach (KeyValuePair<string, AudioSource> entry in Instance.m_playingSoundsDictionary)
        {
            // Resumes only sources stopped part-way through a clip (time above zero) that have not
            // been returned to the pool.
            if (entry.Value != null && !entry.Value.isPlaying && entry.Value.time > 0 && !entry.Value.gameObject.name.Equals("available_audio"))
            {
                Instance.StartCoroutine(Instance.ResumeSoundCR(entry.Key));
            }
        }
    }

    private IEnumerator ResumeSoundCR(string p_key)
    {
        AudioSource source = null;
        m_playingSoundsDictionary.TryGetValue(p_key, out source);

        if (source != null)
        {
            source.Play();
        }

        yield break;
    }

    private IEnumerator RestartSoundCR(string p_key)
    {
        AudioSource source = null;
        m_playingSoundsDictionary.TryGetValue(p_key, out source);

        if (source != null)
        {
            // Rewinds to the start without starting playback, so a stopped source stays stopped.
            source.time = 0;
        }

        yield break;
    }

    public static void RestartSound(string p_key)
    {
        Instance.StartCoroutine(Instance.RestartSoundCR(p_key));
    }
}
