/*
 * Holds tank track state (speed setting, self-steer flag and destination, destroyed flag, engine
 * sound name) and gives the tracks their own per-renderer materials. Copy takes material slot
 * indices from another instance and then rebuilds the materials. Each rebuild first destroys the
 * material copies made by the previous rebuild. Only a skinned mesh renderer gets track materials;
 * other renderer kinds change nothing. Init and Reset are virtual and empty here.
 */
using UnityEngine;

public class TrackControl : MonoBehaviour {
	
	public enum Speed
	{
		Stop = 0,
		Slow = 1,
		Medium = 2,
		Full = 3,
	}
	
	[SerializeField] protected Renderer m_TrackMaterialOwner;
	[SerializeField] protected int m_TrackMaterialRightIndex;
	[SerializeField] protected int m_TrackMaterialLeftIndex;
	[SerializeField] protected Material m_MaterialRightTrack;
	[SerializeField] protected Material m_MaterialLeftTrack;
	
	/// <summary>
	/// New instances start at full speed.
	/// </summary>
	protected TrackControl.Speed m_speedSetting = Speed.Full;
	
	public virtual Speed SpeedSetting {get {return m_speedSetting;} set {m_speedSetting = value;}}
	
	protected float m_Speed;

	protected GameObject m_SelfSteerDestination;
	protected bool m_SelfSteer;
	
	public virtual bool SelfSteer {get{return m_SelfSteer;} set{m_SelfSteer= value;}}
	
	public virtual void SetSelfSteerDestination(GameObject dest)
	{
		m_SelfSteerDestination = dest;
	}
	
	protected bool m_isDestroyed;
	public virtual bool IsDestroyed {get{return m_isDestroyed;}set{m_isDestroyed = value;}}
	
	private Material[] m_materials;
	
	public Renderer Owner { get { return m_TrackMaterialOwner; } set { m_TrackMaterialOwner = value; } }
	public Material RightTrackMaterial { set { m_MaterialRightTrack = value; } }
	public Material LeftTrackMaterial { set { m_MaterialLeftTrack = value; } }
	
	public virtual string EngineSFXName { get; set; }
	
	/* LOGIC =======================================================*/
	// Init
	public virtual void Init()
	{
		
	}
	
	// Reset
	public virtual void Reset()
	{
		
	}

	// Copy
	public virtual void Copy(TrackControl source)
	{
		// Reuses the source's own renderer, so both instances then point at the same renderer.
		Copy(source, source.m_TrackMaterialOwner);
	}
	
	public virtual void Copy(TrackControl source, Renderer trackMaterialOwner)
	{
		m_TrackMaterialOwner = trackMaterialOwner;
		m_TrackMaterialRightIndex = source.m_TrackMaterialRightIndex;
		m_TrackMaterialLeftIndex = source.m_TrackMaterialLeftIndex;
		
		// The indices must be set before this rebuild, because it reads them to pick the track
		// slots.
		UpdateMaterials();
	}

	// Update materials
	protected void UpdateMaterials()
	{
		// Destroying the previous copies first keeps repeated Copy calls from piling up unused
		// material instances.
		DestroyMaterials();

		if (m_TrackMaterialOwner != null)
		{
			if (m_TrackMaterialOwner is SkinnedMeshRenderer)
			{
				Material[] sharedMaterials = m_TrackMaterialOwner.sharedMaterials;
				// Reading materials makes per-renderer copies of every slot, and they are kept so
				// they can be destroyed later. Both indices must be valid for this array or the
				// lookups throw.
				m_materials = m_TrackMaterialOwner.materials;
				m_MaterialRightTrack = m_materials[m_TrackMaterialRightIndex];
				m_MaterialLeftTrack = m_materials[m_TrackMaterialLeftIndex];
				// Only the two track slots get the per-renderer copies; every other slot keeps its
				// shared material.
				sharedMaterials[m_TrackMaterialLeftIndex] = m_MaterialLeftTrack;
				sharedMaterials[m_TrackMaterialRightIndex] = m_MaterialRightTrack;
				
				m_TrackMaterialOwner.materials = sharedMaterials;
			}
			else if (m_TrackMaterialOwner is MeshRenderer) 
			{
			}
		}
	}

	protected void DestroyMaterials()
	{
		if (m_materials != null)
		{
			foreach(Material material in m_materials)
			{
				// Materials created at runtime are not freed with the renderer, so they are
				// destroyed explicitly.
				Destroy(material);
			}
			// Clearing the array makes a second call do nothing instead of destroying the same
			// materials twice.
			m_materials = null;
		}
	}
}
