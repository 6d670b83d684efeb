using UnityEngine;

/// <summary>
/// The health bar over a hero: Hero hides and shows it on the return to base.
/// </summary>
public class LifeBar : MonoBehaviour
{
}
