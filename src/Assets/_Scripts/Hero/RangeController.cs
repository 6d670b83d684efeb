using UnityEngine;

/// <summary>
/// The attack range circle under a hero: Hero hides and shows it on the return to base.
/// </summary>
public class RangeController : MonoBehaviour
{
}
