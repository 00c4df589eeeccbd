using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One camo entry. The ShopId and ResourceName that CamoList reads come from the base type, since
/// this class does not declare them.
/// </summary>
[Serializable]
public class CamoItem : TextureItem
{
	[SerializeField] private string m_camoNameId;
	[SerializeField] private int m_camoBonus;
	
	[SerializeField] private string m_camoIconSpriteName;
	
	// additional settings on materials associated with this camo
	[SerializeField] private float m_camoPolish;
	/// <summary>
	/// Defaults to (1,1), so a camo whose asset never sets a tile rate keeps unscaled tiling.
	/// </summary>
	[SerializeField] private Vector2 m_tileRate = new Vector2(1.0f, 1.0f);

	public string CamoNameId
	{
		set { this.m_camoNameId = value; }
		get { return this.m_camoNameId; }
	}
	
	public int CamoBonus
	{
		set { this.m_camoBonus = value; }
		get { return this.m_camoBonus; }
	}
	
	public string CamoIconSpriteName
	{
		set { this.m_camoIconSpriteName = value; }
		get { return this.m_camoIconSpriteName; }
	}
	
	public float CamoPolish
	{
		set { this.m_camoPolish = value; }
		get { return this.m_camoPolish; }
	}
	
	public Vector2 CamoTileRate
	{
		set { this.m_tileRate = value; }
		get { return this.m_tileRate; }
	}
}

/// <summary>
/// Per-tank texture set. It holds one resource name per fixed slot plus the camo list, and every
/// load goes through the TANK_ASSETS bundle.
/// </summary>
[Serializable]
public class CamoList : ScriptableObject
{
	#region vars
	/// <summary>
	/// LoadTexture handles only Default through Zones. Camo textures are loaded by list index
	/// through LoadCamo. NumTextures counts the entries before it, which is 8.
	/// </summary>
	public enum TextureSlot
    {
		Default = 0,			//! Resource name that holds the texture asset for the default texture.
		Premium,				//! Resource name that holds the texture asset for the premium texture.
		Diffuse,				//! Resource name that holds the texture asset for the diffuse texture.
		Overlay,				//! Resource name that holds the texture asset for the overlay texture.
		Combined,				//! Resource name that holds the texture asset for the combined texture.
		Damage,					//! Resource name that holds the texture asset for the damage texture.
		Zones,					//! Resource name that holds the texture asset for the zones texture.			
		Camo,					//! There is a section in the list of addition textures (camos) used to dress tanks.
		NumTextures,	
	}
	
	[SerializeField] private string m_defaultResourceName;
	[SerializeField] private string m_premiumResourceName;
	[SerializeField] private string m_diffuseResourceName;
	[SerializeField] private string m_overlayResourceName;
	[SerializeField] private string m_combinedResourceName;
	[SerializeField] private string m_damageResourceName;
	[SerializeField] private string m_zonesResourceName;
	
	[SerializeField] private Material m_originalMaterial;
	[SerializeField] private Material m_reflectionMaterial;
	
	[SerializeField]
	private SwatchList m_swatchList;
	
	/// <summary>
	/// This field is public and is also reached through Camos. Replacing the list changes what
	/// every stored camo index, such as a tank's PremiumCamo, refers to.
	/// </summary>
	[SerializeField]
	public List<CamoItem> m_camos = new List<CamoItem>();
	#endregion vars
	
	#region properties
	public List<CamoItem> Camos
	{
		set { this.m_camos = value; }
		get { return this.m_camos; }
	}
	
	public SwatchList SwatchList
	{
		set { this.m_swatchList = value; }
		get { return this.m_swatchList; }
	}
	
	public string DefaultResourceName
	{
		set { this.m_defaultResourceName = value; }
		get { return this.m_defaultResourceName; }
	}
	
	public string PremiumResourceName
	{
		set { this.m_premiumResourceName = value; }
		get { return this.m_premiumResourceName; }
	}
		
	public string DiffuseResourceName
	{
		set { this.m_diffuseResourceName = value; }
		get { return this.m_diffuseResourceName; }
	}
	
	public string OverlayResourceName
	{
		set { this.m_overlayResourceName = value; }
		get { return this.m_overlayResourceName; }
	}
	
	public string CombinedResourceName
	{
		set { this.m_combinedResourceName = value; }
		get { return this.m_combinedResourceName; }
	}
	
	public string DamageResourceName
	{
		set { this.m_damageResourceName = value; }
		get { return this.m_damageResourceName; }
	}
	
	public string ZonesResourceName
	{
		set { this.m_zonesResourceName = value; }
		get { return this.m_zonesResourceName; }
	}

    public Material OriginalMaterial
    {
        set { this.m_originalMaterial = value; }
        get { return this.m_originalMaterial; }
    }

    public Material ReflectionMaterial
    {
        set { this.m_reflectionMaterial = value; }
        get { return this.m_reflectionMaterial; }
    }
	
	#endregion properties
	
	#region functions
	//! Loading the resource makes use of the resource asyncronous stream. Call this function during the load phases prior to entering the
	//! main game.
	public Texture2D LoadTexture(TextureSlot slot) 
    {
		// Each slot maps to its own resource-name field. A null result from the loader passes the
		// cast as null.
		switch (slot ) 
        {
	        case TextureSlot.Default:
				return (Texture2D)AssetBundles.LoadResource(DefaultResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
				
			case TextureSlot.Premium:
				return (Texture2D)AssetBundles.LoadResource(PremiumResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
				
	        case TextureSlot.Diffuse:
				return (Texture2D)AssetBundles.LoadResource(DiffuseResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
				
	        case TextureSlot.Overlay:
				return (Texture2D)AssetBundles.LoadResource(OverlayResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));

	        case TextureSlot.Combined:
				return (Texture2D)AssetBundles.LoadResource(CombinedResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
				
	        case TextureSlot.Damage:
				return (Texture2D)AssetBundles.LoadResource(DamageResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
				
	        case TextureSlot.Zones:
				return (Texture2D)AssetBundles.LoadResource(ZonesResourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
		}
		// Camo, NumTextures and any value outside the enum reach this line and return null.
		return null;
	}
	
	/// <summary>
	/// Linear search with exact, case-sensitive string equality. With duplicate ids the first match
	/// wins. No match returns 0, which cannot be told apart from the first camo.
	/// </summary>
	public int GetCamoIndexForID(string shopID)
	{
		for (int i=0; i<m_camos.Count; ++i)
		{
			if ( m_camos[i].ShopId == shopID )
			{
				return i;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// An out-of-range index gives string.Empty from GetCamoResourceName, and that empty name is
	/// passed on to the loader unchanged.
	/// </summary>
	public Texture2D LoadCamo( int camoIndex )
    {
        string resourceName = this.GetCamoResourceName( camoIndex );
        Debug.Log(" ---- resourceName   **********"+resourceName);
        return (Texture2D)AssetBundles.LoadResource(resourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TANK_ASSETS), typeof(Texture2D));
	}
	
	private string GetCamoResourceName( int index )
	{
		// Rejects both negative indices and indices at or past Count.
		if (index >= 0 && 
				index < m_camos.Count)
		{
			return m_camos[index].ResourceName;
		}
		
		return string.Empty;
	}
	
	#endregion functions
}
