/*
 * Runs in a loading scene: it registers itself as the singleton and hides the default splash.
 * Start then unloads unused assets and loads the battle scene in the background. The scene name
 * comes from MissionSettings' current battle, optionally with "-" and the environment description
 * appended; without MissionSettings, a fixed desert scene is used. LoadBattle loads the same scene
 * synchronously and always uses the environment suffix.
 */
using UnityEngine;
using System.Collections;

// Loads a battle scene dynamically so we can add a loading screen
public class LoadingManager : MonoBehaviour
{
	[SerializeField] bool m_unloadAssets;
	[SerializeField] bool m_environmentSpecificSceneLoading;
	
	// --- Properties ---
	static LoadingManager m_instance = null;
	public static LoadingManager Instance
	{
		get
		{
			return m_instance;	
		}
	}
	
	/// <summary>
	/// MonoBehaviour Awake. Sets the singleton state for this behaviour.
	/// </summary>
	void Awake()
	{
		m_instance = this;
		// Awake overrides the serialized value, so asset unloading always runs before the scene
		// load.
		m_unloadAssets = true;
		
		DefaultSplash.Hide = true;
	}
	
	// Kickoff to begin loading the battle
	IEnumerator Start()
	{
		if (m_unloadAssets)
		{
			AsyncOperation unload = Resources.UnloadUnusedAssets();
			// The battle scene load starts only after the unload has finished.
			yield return unload;
		}
		
		if (MissionSettings.Instance != null)
		{
			AsyncOperation async;
			
			if (m_environmentSpecificSceneLoading)
			{
				// A battle scene "Base" with the environment description "Night" loads the scene
				// "Base-Night".
				async = Application.LoadLevelAsync( MissionSettings.Instance.CurrentBattleSettings.m_battleScene + "-" + 
				                            MissionSettings.Instance.CurrentBattleSettings.m_environment.m_description);
			}
			else
			{
				async = Application.LoadLevelAsync( MissionSettings.Instance.CurrentBattleSettings.m_battleScene);
			}
			
			yield return async;
		}
		else
		{
			AsyncOperation async = Application.LoadLevelAsync( "1 Full Desert Scene");
			yield return async;
		}
		
		yield return true;
	}
	
	public static void LoadBattle()
	{
		if (MissionSettings.Instance != null)
		{
			// Unlike Start, this path always appends the environment suffix and blocks until the
			// load is done.
			Application.LoadLevel( MissionSettings.Instance.CurrentBattleSettings.m_battleScene + "-" + 
			                            MissionSettings.Instance.CurrentBattleSettings.m_environment.m_description);
		}
		else 
		{
			 Application.LoadLevel( "1 Full Desert Scene");
		}
	}
}
