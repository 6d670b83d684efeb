/*
 * Marks the first Section, where route building and nearest-point searches start.
 */
using UnityEngine;

public class Path : MonoBehaviour
{
	public Section StartSection;
}
