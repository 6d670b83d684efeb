using System;
using UnityEngine;

/// <summary>
/// Sound table category contains the info for a given sound table item
/// </summary>
[Serializable]
public class SoundTableCategory
{
    /// <summary>
    /// Serializable, so it is saved inline with whatever object holds it.
    /// </summary>
    public string Name;
    public SoundTableItem[] Sounds;
}
