using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a full-screen UISprite. The static state lets other code start fades and poll whether they
/// have finished.
/// </summary>
public class TransitionControllerNGUI : MonoBehaviour {
	//identify instance and fader status
	public static TransitionControllerNGUI instance;
	private static FadeType m_fadeState;
	private static FadeType m_lastFadeState;
	
	//sprite for fading with color and speed
	private UISprite m_sprite;
	public float FadeSpeed = 1f;
	private Color m_fadeColor = Color.black;
	
	public static bool IsFading = false;
	
	void Awake () {
		//take the sprite from this gameobject
		m_sprite = GetComponent<UISprite>();
		if (!m_sprite) {
			// Without a UISprite the component removes itself and does not register as instance.
			Destroy(this);
		}
		
		// The fade state is static and is reset on every Awake.
		m_lastFadeState = m_fadeState = FadeType.None;
		instance = this;
	}
	
	//starts the actual fading
	private IEnumerator DoFade (FadeType type) {
		m_fadeState = type;
		m_lastFadeState = type;
		
		//check if we are fading in or out --> set alpha accordingly
		if(m_fadeState == FadeType.FadeIn){
			m_sprite.alpha = 1;
		}
		else{
			m_sprite.alpha = 0;
		}
		
		IsFading = true;
		//make sure everything is shown
		m_sprite.enabled = true;
		
		//fade as long as we are not finished with it
		while (m_fadeState != FadeType.None) {
			if (m_fadeState == FadeType.FadeIn) {
				m_sprite.alpha -= FadeSpeed * Time.deltaTime;
				
				if (m_sprite.alpha <= 0) {
					m_fadeState = FadeType.None;
					// The sprite is hidden only after a fade in. After a fade out it stays enabled
					// and opaque.
					m_sprite.enabled = false;
				}
			}
			else {
				m_sprite.alpha += FadeSpeed * Time.deltaTime;
				
				if (m_sprite.alpha >= 1) {
					m_fadeState = FadeType.None;
				}
			}
			yield return null;
		}
		
		IsFading = false;
	}
	
	public static void FadeIn () {
		
		if(!instance){
			return;
		}
		instance.StartCoroutine(instance.DoFade(FadeType.FadeIn));
	}

	public static void FadeOut () {
		instance.StartCoroutine (instance.DoFade (FadeType.FadeOut));
	}
	
	public static bool IsFadeInFinished () {
		// Finished means no fade is running and the last fade started was of this kind.
		return (!IsFading) && m_fadeState == FadeType.None & m_lastFadeState == FadeType.FadeIn;
	}
	
	public static bool IsFadeOutFinished () {
		return (!IsFading) && m_fadeState == FadeType.None & m_lastFadeState == FadeType.FadeOut;
	}
	
	public enum FadeType {
		None,
		FadeIn,
		FadeOut
	}
}
