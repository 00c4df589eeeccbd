/// <summary>
/// Metadata that describe how a single instance of a scene should be treated. Used by the MergeSceneComponent when 
/// merging multiple scenes into one.
/// </summary>
[System.Serializable]
public class MergeInstance
{
   #region Serialized fields
   /// <summary>
   /// The name of the scene to load.
   /// </summary>
   [UnityEngine.SerializeField] string              m_sceneName;     

   /// <summary>
   /// The Transform this scene should be parented to. If null, its root transform is simply added to the same collection as
   /// where the merging scene resides.
   /// </summary>
   [UnityEngine.SerializeField] UnityEngine.Transform   m_parentTo   = null;    

   /// <summary>
   /// Specifies if the scene should be active immediately after loading.
   /// </summary>
   [UnityEngine.SerializeField] bool                m_startActive = false;

   /// <summary>
   /// Specifies when the scene should be loaded and merged, if multiple scenes are to be loaded. Lower numbers means
   /// the scene merges first (and therefore shows up first in the Hierarchy). Scenes with equal values will load and 
   /// merge in an arbitrary and undefined order.
   /// </summary>
   [UnityEngine.SerializeField] int                 m_loadOrder = 0;

   /// <summary>
   /// Override the scene's light probes with this one. Optional. If null, the loaded scene's light probes will be used.
   /// </summary>
   [UnityEngine.SerializeField]  UnityEngine.LightProbes m_lightProbes   = null;

   /// <summary>
   /// Indicates whether to enable fade in on merged nodes.
   /// </summary>
   [UnityEngine.SerializeField]  bool                    m_enableFading   = true;
   #endregion

   #region Properties

   /// <summary>
   /// The name of the scene to load.
   /// </summary>
   public string SceneName
   {
      get { return m_sceneName; }
      set { m_sceneName = value; }
   }

   /// <summary>
   /// The Transform this scene should be parented to. If null, its root transform is simply added to the same collection as
   /// where the merging scene resides.
   /// </summary>
   public UnityEngine.Transform ParentTo
   {
      get { return m_parentTo; }
      set { m_parentTo = value; }
   }

   /// <summary>
   /// Specifies if the scene should be active immediately after loading.
   /// </summary>
   public bool StartActive
   {
      get { return m_startActive; }
      set { m_startActive = value; }
   }

   /// <summary>
   /// Specifies when the scene should be loaded and merged, if multiple scenes are to be loaded. Lower numbers means
   /// the scene merges first (and therefore shows up first in the Hierarchy). Scenes with equal values will load and 
   /// merge in an arbitrary and undefined order.
   /// </summary>
   public int LoadOrder
   {
      get { return m_loadOrder; }
      set { m_loadOrder = value; }
   }

   /// <summary>
   /// Override the scene's light probes with this one. Optional. If null, the loaded scene's light probes will be used.
   /// </summary>
   public UnityEngine.LightProbes LightProbes
   {
      // Read-only; the override can only be set in the inspector.
      get { return m_lightProbes; }
   }

   /// <summary>
   /// True to enable fade in on new merged node.
   /// </summary>
   public bool EnableFading
   {
      get { return m_enableFading; }
   }
   #endregion

   /// <summary>
   /// Sort delegate that guarantees the merge order (for scenes in a MergeInstance list)
   /// </summary>
   /// <param name="a">First MergeInstance</param>
   /// <param name="b">Second MergInstance</param>
   /// <returns>-1 if A goes first, 1 if B goes first, or 0 if both are equal.</returns>
   public static int MergeInstanceSort( MergeInstance a, MergeInstance b )
   {
      // Compares the values instead of subtracting them, so extreme LoadOrder values cannot
      // overflow into a wrong sign.
      if( a.LoadOrder < b.LoadOrder )
      {
         return -1;
      }
      else if( a.LoadOrder > b.LoadOrder )
      {
         return 1;
      }
      else
      {
         // Equal orders return 0, and List.Sort is not stable, so scenes with the same LoadOrder
         // have no fixed order.
         return 0;
      }
   }
}

/// <summary>
/// Marks the root of a merged scene and records which MergeInstance produced it.
/// </summary>
public class SceneMergeNode : UnityEngine.MonoBehaviour
{
   [UnityEngine.SerializeField] bool m_makeIntoScreen = true;

   #region Properties
   public MergeInstance MergeInstance
   {
      // Set at runtime and not serialized, so it is null in edit mode and until assigned.
      get; set;
   }
   public bool MakeIntoScreen
   {
      get {  return m_makeIntoScreen; }
   }
   #endregion
}
