using UnityEngine;

/// <summary>
/// Destroys (or deactivates) its object after a time.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float TimeToDestroy;

    void Start()
    {
        if (TimeToDestroy > 0)
        {
            Destroy(TimeToDestroy, false);
        }
    }

    /// <summary>
    /// After p_time seconds the object is destroyed, or only deactivated when p_deactivate.
    /// </summary>
    public void Destroy(float p_time, bool p_deactivate)
    {
        if (p_deactivate)
        {
            Invoke("Deactivate", p_time);
        }
        else
        {
            Object.Destroy(gameObject, p_time);
        }
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
