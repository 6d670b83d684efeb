/*
 * Moves a texture offset on one material of the renderer each frame. It either drifts steadily at
 * uvAnimationRate or, on chosen axes, swings back and forth along a sine.
 */
using UnityEngine;

/// <summary>
/// Utility to scroll the uv coordinates of an object
/// </summary>
public class ScrollingUVs : MonoBehaviour
{
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";
    public int materialIndex;
    
    public bool pingPongX;
    public bool pingPongY;
    public Vector2 maxAmplitude;
	
    Vector2 uvOffset = Vector2.zero;
    Vector2 angle = Vector2.zero;
    
    void Start() {
        // Clamping keeps each swing within 0 to 1 of the texture.
        maxAmplitude = new Vector2(Mathf.Clamp(maxAmplitude.x, 0f, 1f), Mathf.Clamp(maxAmplitude.y, 0f, 1f));
    }

    void LateUpdate()
    {
        // In ping-pong mode angle advances at the rate; ping-pong axes use sin(angle) times
        // maxAmplitude, and the other axis takes angle directly.
        if (pingPongX || pingPongY) {
            angle += uvAnimationRate * Time.deltaTime;
            uvOffset = new Vector2(
                pingPongX ? Mathf.Sin( angle.x ) * maxAmplitude.x : angle.x,
                pingPongY ? Mathf.Sin( angle.y ) * maxAmplitude.y : angle.y
            );
        } else {
            uvOffset += (uvAnimationRate * Time.deltaTime);
        }
		if (renderer.enabled) 
		{
			renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
    }
}
