using System;
using UnityEngine;

/// <summary>
/// Plays named feedbacks set up on the object: a sound of the sound table and/or an object shown, hidden or
/// spawned at a pivot. An unknown name plays nothing.
/// </summary>
public class FeedbackDispatcher : MonoBehaviour
{
    [Serializable]
    public class FeedbackItem
    {
        public string Name;
        public string SoundKey;     // key of the sound table, or empty
        public GameObject Target;   // the object to show or hide, or the prefab to spawn
        public bool Spawn;          // instantiate Target at Pivot instead of showing it
        public bool Show = true;    // the active state given to Target when not spawning
        public Transform Pivot;     // where Target is spawned (this object when empty)
    }

    public FeedbackItem[] Feedbacks = new FeedbackItem[0];

    public void PF(string p_name)
    {
        Play(p_name);
    }

    public void Play(string p_name)
    {
        foreach (FeedbackItem item in Feedbacks)
        {
            if (item.Name != p_name)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(item.SoundKey))
            {
                SoundManager.PlaySound(item.SoundKey);
            }

            if (item.Target == null)
            {
                continue;
            }

            if (item.Spawn)
            {
                Transform pivot = item.Pivot != null ? item.Pivot : transform;
                Instantiate(item.Target, pivot.position, pivot.rotation);
            }
            else
            {
                item.Target.SetActive(false);
                item.Target.SetActive(item.Show);
            }
        }
    }
}
