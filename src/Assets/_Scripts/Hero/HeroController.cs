/*
 * Keeps the chosen primary and secondary heroes and spawns them. Every field except PrefabList is
 * static, so all HeroController components and scenes share one prefab map, one selection and one
 * pair of live instances. Awake builds the name-to-prefab map once and defaults the selection to
 * the first two prefabs. InstantiateHeroes then spawns the selected pair and FollowUpInstantiation
 * clears the dirty flag. Until that happens, and again after either selection changes, the hero
 * getters return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroController : MonoBehaviour
{
    private static HeroController m_instance;
    public static HeroController Instance
    {
        get
        {
            // Looks for an existing controller in the scene first; only if none exists does it
            // create one on a new object that survives scene loads.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(HeroController)) as HeroController;
                if (m_instance == null)
                {
                    GameObject g = new GameObject("_HeroController");
                    DontDestroyOnLoad(g);

                    m_instance = g.AddComponent<HeroController>();
                }
            }

            return m_instance;
        }
    }
	
	public GameObject[] PrefabList;

    private static GameObject[] m_prefabList;
	private static Character.CharacterName m_primaryHero;
	private static Character.CharacterName m_secondaryHero;
    private static GameObject m_primaryHeroInstance;
	private static GameObject m_secondaryHeroInstance;
	private static Dictionary<Character.CharacterName, GameObject> m_heroes;
    private static bool m_dirty;

	#region Getters/Setters	
	
	public Character.CharacterName PrimaryHero {		
		get { return m_primaryHero; }
		set { m_primaryHero = value; m_dirty = true;}
	}
	
	public Character.CharacterName SecondaryHero {		
		get { return m_secondaryHero; }
		set { m_secondaryHero = value; m_dirty = true;}
	}
	
	#endregion
	
    public void Awake()
    {
        // The static list is already filled after the first successful Awake, so any later
        // controller keeps the existing map and selection.
        if (m_prefabList != null && m_prefabList.Length >= 2)
        {
            Debug.Log("Hero prefab list already set.");
            return;
        }

		if (PrefabList == null || PrefabList.Length < 2)
        {
            Debug.Log("Please add heroes to the HeroController.");
            return;
        }

        m_prefabList = new GameObject[PrefabList.Length];
		
		m_heroes = new Dictionary<Character.CharacterName, GameObject>();
		foreach(var h in PrefabList)
		{
			// If two prefabs share a character name, the later one replaces the earlier one in the
			// map.
			m_heroes[h.GetComponent<Hero>().SelfCharacterName] = h;
		}
		
		m_primaryHero = PrefabList[0].GetComponent<Hero>().SelfCharacterName;
		m_secondaryHero = PrefabList[1].GetComponent<Hero>().SelfCharacterName;
		m_dirty = true;
    }	
	
    public Hero GetPrimaryHero()
    {
        // Dirty means the selection changed since the last spawn, so the stored instance no longer
        // matches it.
        if (m_dirty)
        {
            return null;
        }

        return m_primaryHeroInstance.GetComponent<Hero>();
    }
	
    public Hero GetSecondaryHero()
    {
        if (m_dirty)
        {
            return null;
        }

        return m_secondaryHeroInstance.GetComponent<Hero>();
    }
	
	//create an instance of the current hero
	public void InstantiateHeroes()
	{
		InstantiateHeroes(transform.parent);
	}
	
	public void InstantiateHeroes(Transform p_parent)
	{
		Destroy(m_primaryHeroInstance);
		Destroy(m_secondaryHeroInstance);
		
		// Throws if a selected name has no prefab in the map.
		m_primaryHeroInstance = Instantiate(m_heroes[m_primaryHero]) as GameObject;
		m_secondaryHeroInstance = Instantiate(m_heroes[m_secondaryHero]) as GameObject;
		
		m_primaryHeroInstance.transform.parent = p_parent;
		m_secondaryHeroInstance.transform.parent = p_parent;

		FollowUpInstantiation();
	}
	
	public void InstantiateHeroes(Transform p_parent, Vector3 p_spawnPosition)
	{
		//safety destroys
		Destroy(m_primaryHeroInstance);
		Destroy(m_secondaryHeroInstance);
		
		//create them where they have to and attach them to a gameobject		
		m_primaryHeroInstance = Instantiate(m_heroes[m_primaryHero], p_spawnPosition, Quaternion.identity) as GameObject;
		m_secondaryHeroInstance = Instantiate(m_heroes[m_secondaryHero], p_spawnPosition, Quaternion.identity) as GameObject;
		
		m_primaryHeroInstance.transform.parent = p_parent;
		m_secondaryHeroInstance.transform.parent = p_parent;

		FollowUpInstantiation();
	}
	
	private void FollowUpInstantiation()
	{
		// Clearing the flag here lets GetPrimaryHero and GetSecondaryHero return the new
		// instances.
		m_dirty = false;
		
		//Adjust the fields
		m_primaryHeroInstance.GetComponent<Hero>().IsActive = true;
		// Only the primary hero starts under player control.
		m_secondaryHeroInstance.GetComponent<Hero>().IsActive = false;
		
		// Re-reading the names keeps the selection matched to the live objects, including those
		// passed in through SetHeroes.
		m_primaryHero = m_primaryHeroInstance.GetComponent<Hero>().SelfCharacterName;
		m_secondaryHero = m_secondaryHeroInstance.GetComponent<Hero>().SelfCharacterName;
				
		foreach(var ex in m_primaryHeroInstance.GetComponentsInChildren<exSprite>(true))
			ex.renderCamera = UICamera.mainCamera;
		
		foreach(var ex in m_secondaryHeroInstance.GetComponentsInChildren<exSprite>(true))
			ex.renderCamera = UICamera.mainCamera;		
	}
	
	//set heroes from DEBUG
	public void SetHeroes(Hero p_primary, Hero p_secondary)
	{
		// Adopts existing heroes without destroying the previously stored instances.
		m_primaryHeroInstance = p_primary.gameObject;
		m_secondaryHeroInstance = p_secondary.gameObject;
	
		FollowUpInstantiation();
	}
}
