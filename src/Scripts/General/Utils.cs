using UnityEngine;
using System.Collections.Generic;

public class Utils : MonoBehaviour
{
	/// <summary>
	/// Walks the transform tree itself, so inactive children are included, in depth-first order.
	/// Only the first component of type T on each object is taken.
	/// </summary>
	static void GetComponentsInChildrenIncludeDisabled_step<T>(GameObject go, List<T> list) where T : Component
	{
		T comp = go.GetComponent<T>();
		// Unity's bool conversion treats a destroyed component as false.
		if (comp) 
		{
			list.Add( comp );
		}
	
		foreach( Transform child in go.transform) 
		{
			GetComponentsInChildrenIncludeDisabled_step(child.gameObject, list);
		}
	}
	
	public static List<T> GetComponentsInChildrenIncludeDisabled<T>( GameObject obj ) where T : Component
	{
		List<T> comps = new List<T>();
		GetComponentsInChildrenIncludeDisabled_step( obj, comps );
	
		return comps;
	}
	
	
	public static T GetComponentInChildrenIncludeDisabled<T>( GameObject obj) where T: Component
	{
		List<T> comps = GetComponentsInChildrenIncludeDisabled<T>( obj );
		// If nothing is found the list is empty and indexing it throws.
		return comps[0];
	}

	/// <summary>
	/// p_obj counts as its own ancestor.
	/// </summary>
	public static bool IsAncestor(Transform p_obj, Transform p_ancestor)
	{
		for (Transform parent = p_obj; parent != null; parent = parent.parent)
		{
			if (parent == p_ancestor)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Depth-first by child order: the target itself is checked first, and the first match wins.
	/// </summary>
	public static Transform FindBone(Transform p_target, string p_name)
	{
		if (p_target.name == p_name)
		{
			return p_target;
		}
		
		for (int i = 0; i < p_target.childCount; ++i)
		{
			Transform child = p_target.GetChild(i);
			Transform found = FindBone(child, p_name);
			if (found != null) 
			{
				return found;
			}
		}
		return null;
	}
    /// <summary>
    /// returns a random element from the list
    /// </summary>
    /// <typeparam name="T">The type of item.</typeparam>
    /// <param name="p_list">The list to get the element from.</param>
    /// <returns>An item from the list.</returns>
    public static T RandomElement<T>(List<T> p_list)
    {
        // The integer Range excludes the upper bound, so any index is valid. An empty list throws.
        return p_list[Random.Range(0, p_list.Count)];
    }

    /// <summary>
    /// returns a random element from the array
    /// </summary>
    /// <typeparam name="T">The type of item.</typeparam>
    /// <param name="p_array">The array to get the element from.</param>
    /// <returns>An item from the list.</returns>
    public static T RandomElement<T>(T[] p_array)
    {
        return p_array[Random.Range(0, p_array.Length)]; 
    }

	/// <summary>
	/// picks an index value using the chances that are passed in
	/// </summary>
	/// <param name="p_chances">array of chances to use.  size should correspond to the items for the p_list</param>
	/// <returns>The picked index.</returns>
	public static int RandomIndex(float[] p_chances)
	{
		// A null array yields index 0.
		if (p_chances == null)
			return 0;

		// find the total weight
		float totalWeight = 0;
		for (int i = 0; i < p_chances.Length; ++i)
			totalWeight += p_chances[i];

		// If all weights are zero the pick is uniform. An empty array yields 0.
		if (totalWeight < 0.0001f)
			return Random.Range(0, p_chances.Length);

		// pick random number
		float weight = Random.value * totalWeight;

		// With chances {1, 3}, the total is 4. A weight of 2.5 passes index 0, leaving 1.5, which
		// is below 3, so index 1 is picked, with probability 3/4.
		for (int i = 0; i < p_chances.Length; ++i)
		{
			if (weight < p_chances[i])
				return i;
			else
				weight -= p_chances[i];
		}
		// Reached when Random.value is 1 or rounding leaves the weight at or above the last
		// chance.
		return p_chances.Length-1;
	}

	/// <summary>
	/// This returns an element based upon the chances passed in
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="p_array">P_array.</param>
	/// <param name="p_chances">P_chances.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T RandomElement<T>(T[] p_array, float[] p_chances)
	{
		// Mismatched lengths return default(T) instead of throwing.
		if (p_chances.Length != p_array.Length)
			return default(T);

		return p_array[RandomIndex(p_chances)];
	}

	/// <summary>
	/// This returns an element based upon the chances passed in
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="p_list">P_list.</param>
	/// <param name="p_chances">P_chances.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T RandomElement<T>(List<T> p_list, float[] p_chances)
	{
		if (p_chances.Length != p_list.Count)
			return default(T);

		return p_list[RandomIndex(p_chances)];
	}

    public static void BroadcastMessage(string p_message, System.Type p_targetType)
    {
        // FindObjectsOfType returns only active objects. With typeof(GameObject), every active
        // object gets the message.
        Object[] objects = FindObjectsOfType(p_targetType);

        foreach (Object obj in objects)
        {
            if (obj is GameObject)
            {
                (obj as GameObject).SendMessage(p_message, SendMessageOptions.DontRequireReceiver);
            }
            // SendMessage reaches all scripts on the component's GameObject, so two matching
            // components on one object deliver the message twice.
            if (obj is Component)
            {
                (obj as Component).SendMessage(p_message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static void BroadcastMessage(string p_message)
    {
        BroadcastMessage(p_message, typeof(GameObject));
    }
}
