using UnityEngine;

/// <summary>
/// The heroes' portraits on the HUD.
/// </summary>
public class HeroHudController : MonoBehaviour
{
    public Collider[] Portraits;

    /// <summary>
    /// Stops the portraits from taking clicks (the level is over).
    /// </summary>
    public void MutePortraits()
    {
        foreach (Collider portrait in Portraits)
        {
            portrait.enabled = false;
        }
    }
}
