using UnityEngine;

[System.Serializable]
public class TextureItem : GameItem
{
    [SerializeField]
    private string m_resourceName;

    private Texture2D m_image = null;

    /// <summary>
    /// Resource name for texture items to load from AssetBundles
    /// </summary>
    public string ResourceName { get{ return m_resourceName; } set{ m_resourceName = value; } }


    /// <summary>
    /// Loads texture image from bundle if not already loaded
    /// </summary>
    public Texture2D Image
    {
        get
        {
            if (m_image == null)
            {
                LoadImage();
            }
            return m_image;
        }
    }

    /// <summary>
    /// Loads the texture from the textures asset bundle
    /// </summary>
    private void LoadImage()
    {
        if (!string.IsNullOrEmpty(m_resourceName) && m_image == null)
        {
            Object o = null;

            // The cast to Texture2D throws if the bundle returns an object of another type, rather
            // than yielding null.
            o = (Texture2D)AssetBundles.LoadResource(m_resourceName, AssetBundles.GetAssetBundleRef(eAssetBundleType.TypeTextures), typeof(Texture2D));


            if (o != null)
            {
                m_image = o as Texture2D;
            }
        }
    }

     /// <summary>
    /// Releases and loads the texture again
    /// </summary>
    public void ReloadImage()
    {
        // Release must run first, because LoadImage skips loading while an image is still cached.
        ReleaseImage();
        LoadImage();
    }

    /// <summary>
    /// Releases texture from memory if texture was assigned
    /// </summary>
    public void ReleaseImage()
    {
        if (m_image != null)
        {
            // Unloading frees the texture even if other objects still reference it, so any holder
            // of the old Image must stop using it.
            Resources.UnloadAsset(m_image);
            m_image = null;
        }
    }
}
