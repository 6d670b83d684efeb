using System;
using UnityEngine;

/// <summary>
/// Component that allows you to attach events to an object's trigger
/// </summary>
public class TriggerComponent : MonoBehaviour
{
    /// <summary>
    /// Only colliders whose layer bit is set here raise callbacks. An empty mask raises none.
    /// </summary>
    public LayerMask Target;

    /// <summary>
    /// These are single delegate fields: assigning with = replaces earlier handlers, and null means
    /// no callback.
    /// </summary>
    public Action<Collider> OnEnter;
    public Action<Collider> OnStay;
    public Action<Collider> OnExit;

    /// <summary>
    /// Raises the trigger enter event.
    /// </summary>
    /// <param name="p_collider">P_collider.</param>
    public void OnTriggerEnter(Collider p_collider)
    {
        // A layer number becomes its mask bit, so layer 8 gives 256.
        int mask = 1 << p_collider.gameObject.layer;

        if ((mask & Target.value) != 0)
        {
            if (OnEnter != null)
            {
                OnEnter(p_collider);
            }
        }
    }

    /// <summary>
    /// Raises the trigger stay event.
    /// </summary>
    /// <param name="p_collider">P_collider.</param>
    public void OnTriggerStay(Collider p_collider)
    {
        // This runs every physics step for each collider staying inside.
        int mask = 1 << p_collider.gameObject.layer;

        if ((mask & Target.value) != 0)
        {
            if (OnStay != null)
            {
                OnStay(p_collider);
            }
        }

    }

    /// <summary>
    /// Raises the trigger exit event.
    /// </summary>
    /// <param name="p_collider">P_collider.</param>
    public void OnTriggerExit(Collider p_collider)
    {
        int mask = 1 << p_collider.gameObject.layer;

        if ((mask & Target.value) != 0)
        {
            if (OnExit != null)
            {
                OnExit(p_collider);
            }
        }
    }

}
