using UnityEngine;
using System;

//! Holds data required to load and use an environment to play a game in
[Serializable]
public class EnvironmentData : ScriptableObject 
{
	#region vars

	[SerializeField]
	public string m_description = string.Empty;				//! Description (editor only) of the environment.
	[SerializeField]
	public string m_prefabResource = string.Empty;			//! Resource name of the prefab that should be loaded as the terrain
	
	private UnityEngine.Object	m_terrainObject;
	private GameObject 			m_terrainPrefab;
    #endregion vars
		
	/*! 
	 *  loads the terrain prefab and instantiates it into the scene
	 *  @return GameObject the root terrain GameObject
	 */	
	public GameObject LoadTerrainPrefab() 
	{
        // With a null or empty resource name nothing loads, and the method returns whatever
        // m_terrainPrefab already holds: null or an earlier instance.
        if (m_prefabResource != null && m_prefabResource != string.Empty) 
        {
			m_terrainObject = (GameObject)AssetBundles.LoadResource(m_prefabResource, AssetBundles.GetAssetBundleRef(eAssetBundleType.GAME_ASSETS), typeof(GameObject));
			Debug.Log("EnvironmentData*****************************m_prefabResource  :"+m_prefabResource);
			if (m_terrainObject != null) 
			{
				m_terrainPrefab = (GameObject)UnityEngine.Object.Instantiate(m_terrainObject);
                // Runs on the scene instance after Instantiate. Each direct child's hierarchy is
                // batched separately.
                foreach (Transform child in m_terrainPrefab.transform)
                {
                    StaticBatchingUtility.Combine(child.gameObject);
                }
			}
		}
		return m_terrainPrefab;
	}
	
	/*! 
	 * releases the terrain prefab and removes the objcet from the scene
	 */	
	public void Release() 
	{
		if (m_terrainPrefab != null) 
		{
			// The scene instance is destroyed first, and the references are then dropped so a
			// later Release does nothing.
			Destroy(m_terrainPrefab);
			m_terrainPrefab = null;
		}
		
		if (m_terrainObject != null) 
		{
			// Resources.UnloadAsset refuses GameObjects, and the prefab loaded here is always cast
			// to GameObject, so only other asset types get unloaded.
			if (!(m_terrainObject is GameObject))
			{
				Resources.UnloadAsset(m_terrainObject);
			}
			m_terrainObject = null;
		}
	}	    
}
