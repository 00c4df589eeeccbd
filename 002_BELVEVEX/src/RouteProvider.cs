/*
 * Chooses route numbers, loads the numbered route prefab from the shared asset bundle,
 * instantiates it and deactivates its VFX particle systems. It also switches environment objects
 * on or off for a given route. Route IDs are 1-based, and both the random and the daily pickers
 * return them in that form.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouteProvider : MonoBehaviour 
{
	#region Subclasses
	[System.Serializable]
	public class RouteObjectActivation
	{
		[SerializeField] public int RouteID;
		[SerializeField] public GameObject[] ObjsToActivate;
	}
	#endregion
	
	#region Fields
	[SerializeField] private List<int> m_dailyRouteIndices;
	[SerializeField] private GameObject[] m_objectsToDisable;
	[SerializeField] private RouteObjectActivation[] m_perRouteObjects;

	[SerializeField] private string m_routeFolderPath = "Routes/Desert/";
	[SerializeField] private int m_numRoutes = 34;

	[SerializeField] private string m_namePrefix = "Route";
	
	#endregion

	#region Methods
	public int GetRandomRouteID()
	{
		// The integer Range gives 0 to 33 for 34 routes, and adding 1 maps this to 1 to 34.
		int rand = Random.Range(0, m_numRoutes) + 1; // Add 1 because we start at Route01
		return rand; // to route number
	}

	public int GetDailyRouteID()
	{
		// A missing or empty daily list falls back to any random route.
		if(m_dailyRouteIndices == null || m_dailyRouteIndices.Count <= 0)
		{
			return GetRandomRouteID();
		}
		
		int rand = Random.Range(0, m_dailyRouteIndices.Count);
		// The daily list holds route IDs themselves, not offsets, so the entry is returned
		// unchanged.
		return m_dailyRouteIndices[rand];
	}
	
	public GameObject CreateRouteObject(int routeID)
	{
		// IDs below 10 get a zero pad, so 7 becomes "Route07" and 12 becomes "Route12".
		string routeName = m_namePrefix + (routeID < 10 ? "0" : string.Empty) + routeID;
		return CreateRouteObject(routeName);
	}

	private GameObject CreateRouteObject(string routeName)
	{
		GameObject routePrefab = null;
		
		//load it
		routePrefab = (GameObject)AssetBundles.LoadResource( m_routeFolderPath + routeName, AssetBundles.GetAssetBundleRef(eAssetBundleType.SHARED), typeof(GameObject));

		
		// instanciate it in the scene
		if(routePrefab != null)
		{
			// The reference is replaced by the scene instance, so callers get the copy. If loading
			// failed, the result is null.
			routePrefab = Instantiate(routePrefab) as GameObject;

			//turn off all vfx.  This way we can avoid having to run MaterialProxy Class and the vfx.  
			BELVEVEX_SequenceBase<BELVEVEX_VFXItem>[] seqs = routePrefab.GetComponentsInChildren<BELVEVEX_SequenceBase<BELVEVEX_VFXItem>>();
			foreach ( BELVEVEX_SequenceBase<BELVEVEX_VFXItem> seq in seqs) 
			{
				foreach (BELVEVEX_VFXItem item in seq.m_list) 
				{
					// Init runs before SystemToPlay is read, because that field is checked right
					// after.
					item.Init();
					if (item.SystemToPlay != null) {
						item.SystemToPlay.gameObject.SetActive(false);
					}
				}
			}
		}

		return routePrefab;
	}
	
	public void OptimiseEnvironmentForRoute(int routeID)
	{
		//find the right object activation object for the given route.
		RouteObjectActivation objActivator = null;
		if (m_perRouteObjects != null)
		{
			foreach(RouteObjectActivation ro in m_perRouteObjects)
			{
				// The first entry with a matching ID wins, and later duplicates are ignored.
				if(ro.RouteID == routeID)
				{
					objActivator = ro;
					break;
				}
			}
		}
		
		// When no entry matches, nothing is changed, not even the disable list.
		if(objActivator != null)
		{
			//disable all other objects
			foreach (GameObject objToDisable in m_objectsToDisable)
			{						
				if (objToDisable != null)
				{
					// All shared objects are disabled first, and the route's own objects are
					// activated afterwards. So an object in both lists ends up active.
					objToDisable.SetActive(false);
				}
			}

			//activate these objects
			foreach (GameObject objToActivate in objActivator.ObjsToActivate)
			{
				if (objToActivate != null)
				{	
					objToActivate.SetActive(true);
				}
			}
		
		}
	}
	#endregion
}
