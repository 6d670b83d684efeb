/*
 * Gives a MonoBehaviour subclass one instance, found in the scene or created on first access;
 * OnEnable destroys any extra component once an instance is known.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	private static T m_instance;
	
	public static T Instance {
		get {
			if (null == m_instance) {
				m_instance = FindObjectOfType(typeof(T)) as T;
				if (null == m_instance) {
					GameObject tempObj = new GameObject(typeof(T).ToString());
					m_instance = tempObj.AddComponent<T>();
				}
			}
			return m_instance;
		}
	}
	
	protected virtual void OnEnable() {
		if (null != m_instance && this != m_instance) {
			Destroy(this);
		}
	}
}
