/*
 * Named asset pairing a lightmap color with a realtime color.
 */
using UnityEngine;

public class ColorPreset : ScriptableObject
{
    public string presetName;
    public Color lightmapColor;
    public Color realtimeColor;
}
