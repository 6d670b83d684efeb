/*
 * A Unity component holding one public float, Width, and no behaviour.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
	public float Width;
}
