/*
 * Binds a checkbox to one sound category. Start shows the stored flag, and each click writes the
 * checkbox state into SoundManager and reapplies volumes.
 */
using UnityEngine;

[RequireComponent(typeof(UICheckbox))]
public class UISoundControl : MonoBehaviour 
{

	public SoundType Type;
	
	private UICheckbox m_checkbox;

	void Start()
	{
		m_checkbox = GetComponent<UICheckbox>();
		if (!m_checkbox)
		{
			Destroy(this);
		}
		else
		{
			m_checkbox.isChecked = SoundManager.GetSoundTypeEnabled(Type);
		}
	}
	
	void OnClick()
	{
		SoundManager.SetSoundTypeEnabled(Type, m_checkbox.isChecked);
		SoundManager.UpdateVolumes();
	}
}
