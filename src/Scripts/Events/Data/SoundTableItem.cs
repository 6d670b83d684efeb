using System;
using UnityEngine;

/// <summary>
/// Sound type indicates how to treat the sound when playing it
/// </summary>
public enum SoundType
{
    /// <summary>
    /// Unity saves enums by value, so reordering these members changes the meaning of saved data.
    /// </summary>
    UI,
    Effect,
    Music,
    VoiceOver,
    None
}

/// <summary>
/// Sound table item contains the info for a sound.
/// </summary>
[Serializable]
public class SoundTableItem
{
    /// <summary>
    /// The key associated with this sound.
    /// </summary>
    public string Key;

    /// <summary>
    /// The AudioClip associate with the key
    /// </summary>
    public AudioClip Clip;

    /// <summary>
    /// Type of sound to play
    /// </summary>
    public SoundType Type;

    /// <summary>
    /// Indicates if the sources should loop 
    /// </summary>
    public bool Loop;

    /// <summary>
    /// The volume of the clip to play
    /// </summary>
    public float Volume;

    /// <summary>
    /// The loop start, this allows you to play a sound first and then loop after
    /// </summary>
    public string FollowedBy;

    /// <summary>
    /// Only this field has a default value, 0.6.
    /// </summary>
    public float MinDistance = 0.6f;
}
