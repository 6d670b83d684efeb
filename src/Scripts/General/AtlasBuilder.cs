/*
 * Asset holding an atlas texture, its source textures and UV rectangles.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasBuilder : ScriptableObject 
{
	public Texture2D Atlas;
	public List<Texture2D> List;
	public List<Rect> UV;
	
	public void Build()
	{
	}
}
