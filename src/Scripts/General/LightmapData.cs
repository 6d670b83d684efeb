/*
 * Component pairing a color preset with the scene items listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightmapData: MonoBehaviour
{
    public ColorPreset colorPreset;
    public List<SceneItem> objects = new List<SceneItem>();
}
