/*
 * Loads a list of scenes additively one per step of a per-frame state machine, keeps only the
 * objects carrying a SceneMergeNode from each loaded scene, and destroys the rest of that scene's
 * objects. Before each load it records the current root objects; after the load, Process treats
 * every root not in that record as belonging to the new scene. Kept nodes are detached, tagged
 * with their MergeInstance, optionally reparented and deactivated, and collected in MergedNodes.
 * Once every entry is done, PostProcess gives UIAnchors under the kept nodes the merger's camera,
 * and Complete becomes true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneMerger : MonoBehaviour 
{
	/// <summary>
	/// Disabled when the merge starts and turned back on only by EnableCamera; PostProcess also
	/// hands it to UIAnchors that have no camera.
	/// </summary>
	[SerializeField] private Camera m_camera;

	[SerializeField] private List<MergeInstance> m_mergeInstances = new List<MergeInstance>();
	public List<MergeInstance> MergeInstances{ get{ return m_mergeInstances;} }

    /// <summary>
    /// Reset to false in Initialise and set true on every frame once the state machine reaches
    /// Complete.
    /// </summary>
    public bool Complete {get;set;}

	#region Private Members
	private int m_loadIndex;
	private LoadState m_loadState = LoadState.Load;
	/// <summary>
	/// Roots recorded just before each additive load, so Process can tell the newly loaded roots
	/// apart from what already existed.
	/// </summary>
	private List<GameObject> m_originalRoots = new List<GameObject>();
	private List<SceneMergeNode> m_mergedNodes = new List<SceneMergeNode>();
	private AsyncOperation m_operation;
	#endregion

	#region Properties
	/// <summary>
	/// Indexes m_mergeInstances directly, so the list needs at least one entry before the Load
	/// state runs.
	/// </summary>
	private MergeInstance CurrentMerge { get{ return m_mergeInstances[m_loadIndex]; } }
	private string MergeSceneName { get{ return CurrentMerge.SceneName; } }

	public List<SceneMergeNode> MergedNodes { get{ return m_mergedNodes;} }
	#endregion

	#region BuiltIn Method
	// Use this for initialization
	void Awake () 
	{
		m_loadIndex = 0;
		Complete = false;
		// Overrides the field initializer so the first Update goes through Initialise, which
		// resets the index and disables the camera.
		m_loadState = LoadState.Initialise;
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch( m_loadState )
		{
		case LoadState.Initialise:
			m_loadIndex = 0;
            Complete = false;
			if(m_camera != null)
			{
				m_camera.enabled = false;
			}
			m_loadState = LoadState.Load;
			break;
		
		case LoadState.Load:
			LoadScene(MergeSceneName);
			m_loadState = LoadState.Wait;
			break;

		case LoadState.Wait:
			// With no load operation there is nothing to process, so the entry is skipped and the
			// index moves on.
			if (m_operation == null)
			{
				m_loadState = LoadState.Next;
			}
			else if( m_operation.isDone )
			{
				Process();
				m_loadState = LoadState.Next;
			}
			break;

		case LoadState.Next:
			// With three instances the index goes 0, 1, 2; after the third entry it becomes 3,
			// which equals Count, so the merge moves to PostProcess.
			m_loadIndex++;
			if( m_loadIndex >= m_mergeInstances.Count )
			{
				m_loadState = LoadState.PostProcess;
			}
			else
			{
				m_loadState = LoadState.Load;
			}
			break;

		case LoadState.PostProcess:
			PostProcess();
			m_loadState = LoadState.Complete;
			break;

		case LoadState.Complete:
			Complete = true;
			break;
			
		default:
			break;
		}
	}
	#endregion

	public void EnableCamera()
	{
		if(m_camera != null)
		{
			m_camera.enabled = true;
		}
	}

	#region Private Methods
	private void LoadScene( string name )
	{
		// Taken before the load call so that none of the objects the new scene creates are in the
		// snapshot.
		m_originalRoots = FindRoots();
		if(CurrentMerge.LightProbes != null)
		{
			LightmapSettings.lightProbes = CurrentMerge.LightProbes;
		}
		m_operation = Application.LoadLevelAdditiveAsync( name );
	}

	private List<GameObject> FindRoots()
	{
		List<GameObject> roots = new List<GameObject> ();
		object[] objects = FindSceneObjectsOfType (typeof(GameObject));

		roots.Clear ();
		foreach (GameObject go in objects) 
		{
			if( go.transform.parent == null )
			{
				roots.Add(go);
			}
		}

		return roots;
	}

	/// <summary>
	/// Example: roots before the load are {A, B}, after it {A, B, C, D}; C and D are new. A
	/// SceneMergeNode N under C is detached and kept, then C and D are destroyed.
	/// </summary>
	private void Process()
	{
		List<GameObject> allRoots = FindRoots ();
		List<GameObject> oldRoots = new List<GameObject> ();

		foreach (GameObject go in allRoots) 
		{
			if (m_originalRoots.Contains (go)) 
			{
				oldRoots.Add (go);
			}
		}
		foreach (GameObject go in oldRoots) 
		{
			allRoots.Remove (go);
		}

		List<SceneMergeNode> targetNodes = new List<SceneMergeNode> ();
		oldRoots.Clear ();

		foreach (GameObject go in allRoots) 
		{
			// Passing true also finds nodes on inactive objects; the result includes the root
			// itself if it carries a node.
			SceneMergeNode[] nodes = go.GetComponentsInChildren<SceneMergeNode>(true);
			if(nodes != null)
			{
				foreach(SceneMergeNode node in nodes)
				{
					targetNodes.Add(node);

					// Detaching before the deletion pass means destroying the node's former root
					// no longer takes the node with it.
					node.gameObject.transform.parent = null;
					node.MergeInstance = CurrentMerge;
				}
			}
		}

		// Only nodes that were new roots themselves appear in allRoots, and they are taken out
		// here so the deletion pass spares them.
		foreach( SceneMergeNode node in targetNodes )
		{
			if(allRoots.Contains(node.gameObject))
			{
				allRoots.Remove(node.gameObject);
			}
		}

		foreach (GameObject go in allRoots) 
		{
			DeleteGameObjects (go.transform);
		}

		if (CurrentMerge.ParentTo != null) 
		{
			foreach(SceneMergeNode node in targetNodes )
			{
				node.transform.parent = CurrentMerge.ParentTo;
			}
		}

		foreach (SceneMergeNode node in targetNodes) 
		{
			if(!CurrentMerge.StartActive)
			{
				node.gameObject.SetActive(false);
			}
		}

		foreach (SceneMergeNode node in targetNodes) 
		{
			MergedNodes.Add(node);
		}
	}

	/// <summary>
	/// Children are destroyed before the object itself, recursing through the whole hierarchy.
	/// </summary>
	private void DeleteGameObjects( Transform obj )
	{
		for (int i = 0; i < obj.GetChildCount (); ++i) 
		{
			DeleteGameObjects(obj.GetChild(i));
		}

		GameObject.Destroy (obj.gameObject);
	}	

	/// <summary>
	/// Assigns the merger's camera only to anchors whose uiCamera is null, so anchors that already
	/// have a camera keep it.
	/// </summary>
	private void PostProcess()
	{
		int before = DateTime.Now.Millisecond;
		for(int i = 0; i < m_mergedNodes.Count; ++i )
		{
			// Passing true includes anchors on inactive objects, which covers nodes deactivated
			// because StartActive was false.
			UIAnchor[] anchors = m_mergedNodes[i].gameObject.GetComponentsInChildren<UIAnchor>(true);
			for(int a = 0; a < anchors.Length; ++a )
			{
				if(anchors[a].uiCamera == null)
				{
					anchors[a].uiCamera = m_camera;
				}
			}
		}

		int after = DateTime.Now.Millisecond;
		Debug.Log( "Time Taken: " + (after - before) + "ms" );
	}
	#endregion

	#region Enum
	enum LoadState
	{
		Initialise,
		Load,
		Wait,
		Process,
		Next,
		Idle,
		PostProcess, 
		Complete
	}	
	#endregion

}
