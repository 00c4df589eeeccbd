/*
 * Picks a reduced-quality profile at startup, applies it to the loaded scene and exposes its
 * feature levels through static properties. Awake picks the first configured set, with several
 * levels overwritten in code, when the screen is small or the quality level isn't High; otherwise
 * no set is selected. Start runs after Awake and deactivates listed objects and objects under the
 * route whose names match. It also sets the main camera's far plane, removes Animation components
 * with no clips, sets terrain pixel error and turns off fog below Full. With no set selected,
 * every property reports Full.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FeatureSelector : MonoBehaviour 
{
	/// <summary>
	/// Serializable so a list of these can be edited in the Inspector; the defaults describe a
	/// full-quality device.
	/// </summary>
	[System.Serializable]
	public class DisableSet
	{
		public iPhoneGeneration				m_generation;
		public List<GameObject> 			m_gameObjects;
		public List<string> 				m_disableByName;
		public float						m_mainCameraFarPlane = 3000.0f;
		public float 						m_heightMapPixelError = 200.0f;
		public float						m_baseMapDist = 100.0f;
		public FeatureLevel					m_HudLevel = FeatureLevel.Full;
		public FeatureLevel					m_tankSkinning = FeatureLevel.Full;
		public FeatureLevel					m_tankParticles = FeatureLevel.Full;
		public FeatureLevel					m_tankPhysics = FeatureLevel.Full;
		public FeatureLevel					m_postFX = FeatureLevel.Full;
		public FeatureLevel					m_terrain = FeatureLevel.Full;		
		public FeatureLevel					m_audio = FeatureLevel.Full;	
		public FeatureLevel					m_fog = FeatureLevel.Full;
	}
	
	/// <summary>
	/// Ordered from Off (0) up to Full (4), so levels compare numerically.
	/// </summary>
	public enum FeatureLevel
	{
		Off = 0,
		Low,
		Medium,
		High,
		Full
	}
	
	 
	[SerializeField] GUISkin 			m_skin;			
	[SerializeField] bool				m_test = false;
	[SerializeField] List<DisableSet> 	m_disableSets;
	[SerializeField] BattleHUDConnector	m_connector;
	
	/// <summary>
	/// Static so the properties work without a reference; OnDestroy clears it so a later scene
	/// doesn't inherit an old set.
	/// </summary>
	static	DisableSet 					m_selectedSet = null;
	
	void Awake () 
	{
		DisableSet	set = null;

		//low process devices
		if (Screen.width < 1000 &&  Screen.height < 600  ||  RalletecQualityLevel.GetQualityLevel() != EQualityLevel.High)
		{
			 // Needs at least one entry in m_disableSets, or this throws. Because && binds before
			 // ||, a 960×540 screen qualifies on size alone, and any size qualifies when quality
			 // isn't High. The writes change the serialized set itself, overriding its Inspector
			 // values.
			 set = m_disableSets[0];
			
			set.m_tankPhysics = FeatureLevel.High;
			set.m_HudLevel = FeatureLevel.Full;
			set.m_tankParticles = FeatureLevel.Medium; 
			set.m_tankSkinning = FeatureLevel.Off;
			set.m_postFX = FeatureLevel.Off;
			set.m_terrain = FeatureLevel.Off;
			set.m_audio= FeatureLevel.Medium;
		}
		else
		{
			set = null;
		}
		m_selectedSet = set;
	}
	
	void OnDestroy()
	{
		m_selectedSet = null;
	}
	
	void Start () 
	{
		DisableSet	set = m_selectedSet;
		
		if (set != null)
		{
			foreach(GameObject go in set.m_gameObjects)
			{
				if (go != null)
				{
					go.SetActive(false);
				}
			}
			
			LevelLoader		level = (LevelLoader)FindObjectOfType(typeof(LevelLoader));
			if (level != null && level.RouteInstance != null)
			{
				DisableByName(level.RouteInstance.transform, set.m_disableByName);
			} 
			if (Camera.main != null)
			{
				Camera.main.farClipPlane = set.m_mainCameraFarPlane;
			}
			
			UnityEngine.Animation[]		anims = (UnityEngine.Animation[])FindObjectsOfType(typeof(UnityEngine.Animation));
			
			foreach(UnityEngine.Animation a in anims)
			{
				// Only Animation components with no clips are destroyed; their game objects stay.
				if (a.GetClipCount () == 0)
				{
					Destroy(a);
				}
			}
			
			if (Terrain.activeTerrain != null)
			{
				Terrain.activeTerrain.heightmapPixelError = set.m_heightMapPixelError;			
			}
			// Fog is turned off for any level below Full, not only for Off.
			if (set.m_fog != FeatureLevel.Full)
			{
				RenderSettings.fog = false;
			}
			
		}
	}
	
	/// <summary>
	/// Walks the whole subtree depth first. A node whose name starts with any listed prefix,
	/// ignoring case, is deactivated, and its children are still visited.
	/// </summary>
	void DisableByName(Transform t, List<string> disableNames)
	{		
		foreach(string go in disableNames)
		{
			if (t.name.StartsWith(go, StringComparison.CurrentCultureIgnoreCase))
			{
				t.gameObject.SetActive(false);
			}
		}
		
		foreach (Transform child in t)
		{
			DisableByName(child, disableNames);
		}

	}
	
	public static FeatureLevel TankSkinning
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_tankSkinning);
			}
			return (FeatureLevel.Full);
		}
	}
	
	public static FeatureLevel HudLevel
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_HudLevel);
			}
			return (FeatureLevel.Full);
		}
	}
			
	public static FeatureLevel TankParticles
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_tankParticles);
			}
			return (FeatureLevel.Full);
		}
	}
	
	public static FeatureLevel PostFX
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_postFX);
			}
			return (FeatureLevel.Full);
		}
	}
	
	public static FeatureLevel TerrainLevel
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_terrain);
			}
			return (FeatureLevel.Full);
		}
	}
	
	public static FeatureLevel TankPhysics
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_tankPhysics);
			}
			return (FeatureLevel.Full);
		}
	}
	public static FeatureLevel Audio
	{
		get
		{
			if (m_selectedSet != null)
			{
				return (m_selectedSet.m_audio);
			}
			return (FeatureLevel.Full);
		}
	}

}
