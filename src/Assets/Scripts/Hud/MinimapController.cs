using UnityEngine;

/// <summary>
/// The level's minimap; the tower build buttons hold it.
/// </summary>
public class MinimapController : MonoBehaviour
{
}
