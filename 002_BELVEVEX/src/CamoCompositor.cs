using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Stopwatch = System.Diagnostics.Stopwatch;

/// <summary>
/// The class contains the code needed to change the tank's colour.
/// </summary>
public class CamoCompositor : MonoBehaviour
{
    /// <summary>
    /// Holds the ready to update texture to the called tank. Textures in Unity are baked at the end of the frame so any camos applied this frame may not be fully initialised in code yet. 
    /// </summary>
    private Texture m_texture;

    /// <summary>
    /// Holds the ready to update texture to the called tank. Textures in Unity are baked at the end of the frame so any camos applied this frame may not be fully initialised in code yet. 
    /// </summary>
    private Texture m_destroyedTexture;

    /// <summary>
    /// The Material Instance, is used as a last point of contact between the compositors rendering and the tank
    /// </summary>
    private Material m_materialInstance;

    /// <summary>
    /// This is the reflection material instance for regular use
    /// </summary>
    private Material m_reflectionMaterialInstance;

    /// <summary>
    /// Template the compositor material is cloned from; the clone is created only once, on the
    /// first SetUpMaterials call.
    /// </summary>
    public Material m_material;

    [SerializeField] private CamoList m_camoList;
    [SerializeField] private CamoDefinition m_camoDef;
    /// <summary>
    /// Fallback bake targets, indexed by Slot. They are used only when no PersistentGameObject
    /// instance exists.
    /// </summary>
    [SerializeField] private RenderTexture[] m_targets;
    [SerializeField] private Texture2D m_destroyedBaseTex;
    [SerializeField] private Texture2D m_destroyedDamageTex;
    [SerializeField] private Texture2D m_destroyedZoneTex;

    /// <summary>
    /// When false, Apply discards the CPU copy of each baked texture, so ReadPixels and GetPixels
    /// on the output will fail.
    /// </summary>
    public static bool MakeOutputReadable = false;

    //only used in the Camo Editor, to control if the user wants CPU compression.
    public static bool CompressOutput = true;

    /// <summary>
    /// Gets or sets the global compositor instance.
    /// </summary>
    public static CamoCompositor Global { get; set; }

    public CamoDefinition CamoDef
    {
        get { return m_camoDef; }
        set { m_camoDef = value; }
    }

    public CamoList CamoList
    {
        get { return m_camoList; }
        set { m_camoList = value; }
    }

    /// <summary>
    /// Gets the preset for the destruction
    /// </summary>
    public Texture DestructionTexture
    {
        get { return m_destroyedTexture; }
    }

    /// <summary>
    /// Gets the Camo Output 
    /// </summary>
    public Texture Output
    {
        get { return m_texture; }
    }

    /// <summary>
    /// Gets or sets the index of the offscreen buffer currently being rendered to.
    /// </summary>
    public int Slot
    {
        get { return m_slot; }
        set { m_slot = value; }
    }

    /// <summary>
    /// Gets or sets the material to assign to the target.
    /// </summary>
    public Material MaterialToUpdate { get; set; }

    /// <summary>
    /// Gets the camo textures, lazily initializing the array if necessary.
    /// </summary>
    /// <value>
    /// The textures.
    /// </value>
    public Texture2D[] CamoTextures
    {
        get
        {
            // The eight slots are shared by convention: 0 and 1 hold the default and premium
            // textures, 2 to 4 hold diffuse, overlay and combined, 5 and 6 hold damage and zones,
            // and 7 holds the camo pattern.
            if (m_textures == null || m_textures.Length != 8)
                m_textures = new Texture2D[8];

            return m_textures;
        }
    }

    /// <summary>
    /// Called on activation.
    /// </summary>
    void Awake()
    {
        // The first compositor to wake becomes the global one, and later instances never replace
        // it.
        if (Global == null)
            Global = this;
    }

    /// <summary>
    /// extracts a compositor instance from the tank or model specified
    /// </summary>
    /// <param name="model">the model</param>
    /// <returns>the compositor on the model</returns>
    public static CamoCompositor Instance(GameObject model)
    {
        CamoCompositor compositor = model.GetComponentInChildren<CamoCompositor>();
        DebugUtils.Assert(compositor != null, "The tank does not have a compositor on it!");
        return compositor;
    }

    /// <summary>
    /// Builds the specified model.
    /// </summary>
    /// <param name="model">The model to build on.</param>
    /// <param name="tank">The tank data.</param>
    public void Build(GameObject model, Tank tank)
    {
        // Uses the saved customization when it exists, and otherwise the tank's defaults.
        Build(model, tank, false);
    }

    /// <summary>
    /// Builds the specified model.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="tank">The tank.</param>
    /// <param name="useDefaultCamo">if set to <c>true</c> [use default camo].</param>
    public void Build(GameObject model, Tank tank, bool useDefaultCamo)
    {
        CamoDefinition camoDef = new CamoDefinition();

        // With a null tank nothing is built, so the compositor keeps whatever definition and list
        // it already had.
        if (tank != null) // Tank is null in the editor
        {
            camoDef.CamoIndex = tank.DefaultCamo;
            camoDef.SwatchIndex = tank.DefaultSwatch;
            camoDef.ColorOrderIndex = tank.DefaultSwatchOrder;

            if (!useDefaultCamo)
            {
                if (PersistentGameData.Instance != null) // Is null in the tutorial
                {
                    // This replaces the default definition completely, so the default values above
                    // apply only when there is no PersistentGameData.
                    camoDef = PersistentGameData.Instance.GetCamoCustomization(tank.ID);
                }
            }

            Build(model, tank, camoDef);
        }
    }

    /// <summary>
    /// Builds the specified model.
    /// </summary>
    /// <param name="model">The model to build on.</param>
    /// <param name="tank">The tank.</param>
    /// <param name="camoDef">The camo def.</param>
    private void Build(GameObject model, Tank tank, CamoDefinition camoDef)
    {
        CamoDef = camoDef;

        this.CamoList = tank.CamoList; // the camo definition is not saved per tank, the compositor could be used on any tank, even before a tank has been "selected" hence the camo list is passed as a parameter.

        Build(model);
    }

    /// <summary>
    /// Builds the specified model.
    /// </summary>
    /// <param name="model">The model to build on.</param>
    public void Build(GameObject model)
    {
        // Build(GameObject) needs a camo list and a definition to have been set first; without
        // them it silently does nothing.
        if (m_camoList == null || m_camoDef == null)
            return;

        // Materials are swapped onto the model only once per compositor. A later Build with a
        // different model therefore updates the first model's instances, not the new one.
        if (m_materialInstance == null)
        {
            // Instance materials
            if (MaterialToUpdate == null)
            {
                m_materialInstance = Instantiate(m_camoList.OriginalMaterial) as Material;
                // The main texture is cleared so the model shows no stale texture until the baked
                // one is assigned below.
                m_materialInstance.mainTexture = null;
                UpdateModelMaterials(model, m_camoList.OriginalMaterial, m_materialInstance);
            }
            else
            {
                m_materialInstance = Instantiate(MaterialToUpdate) as Material;
                m_materialInstance.mainTexture = null;
                UpdateModelMaterials(model, MaterialToUpdate, m_materialInstance);
            }

            if (m_camoList.ReflectionMaterial != null)
            {
                m_reflectionMaterialInstance = Instantiate(m_camoList.ReflectionMaterial) as Material;
                m_reflectionMaterialInstance.mainTexture = null;
                UpdateModelMaterials(model, m_camoList.ReflectionMaterial, m_reflectionMaterialInstance);
            }
        }

        int camoIndex = m_camoDef.CamoIndex;
        // An out-of-range saved camo index falls back to the first camo instead of throwing.
        if (camoIndex < 0 || camoIndex >= m_camoList.Camos.Count)
            camoIndex = 0;

        // Textures must be loaded before SetUpMaterials, because it binds whatever is currently in
        // CamoTextures.
        LoadTextures(camoIndex);

        // Compositing
        SetUpMaterials(camoIndex);

        // Only a baked Texture2D is owned and destroyed here. A RenderTexture from BakeTexture
        // belongs to a shared pool and must not be destroyed.
        if (m_texture != null && m_texture is Texture2D)
            Destroy(m_texture);
        m_texture = BakeTexture_original();

        m_materialInstance.mainTexture = m_texture;
        if (m_reflectionMaterialInstance != null)
        {
            m_reflectionMaterialInstance.mainTexture = m_texture;
        }
    }

    /// <summary>
    /// Applies the default texture.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="tank">The tank.</param>
    public void ApplyDefaultTexture(GameObject model, Tank tank)
    {
        ApplyTexture(model, tank.CamoList, CamoList.TextureSlot.Default);
    }

    /// <summary>
    /// Applies the premium texture.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="tank">The tank.</param>
    public void ApplyPremiumTexture(GameObject model, Tank tank)
    {
        ApplyTexture(model, tank.CamoList, CamoList.TextureSlot.Premium);
    }

    /// <summary>
    /// Applies the texture based on the texture slot specified
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="camoList">The camo list.</param>
    /// <param name="slot">The slot.</param>
    public void ApplyTexture(GameObject model, CamoList camoList, CamoList.TextureSlot slot)
    {
        m_camoList = camoList;
        LoadTexture(slot);

        // LoadTexture caches the result in CamoTextures, so this index is filled by the time it is
        // read.
        ApplyTexture(model, camoList, CamoTextures[(int) slot]);
    }

    /// <summary>
    /// Building a texture using a premium or default texture instance.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="camoList">The camo list.</param>
    /// <param name="tex">The tex.</param>
    public void ApplyTexture(GameObject model, CamoList camoList, Texture2D tex)
    {
        // This bypasses compositing entirely; the given texture is shown as is, and the material
        // instances are created on first use just as in Build.
        m_camoList = camoList;

        if (m_materialInstance == null)
        {
            m_materialInstance = Instantiate(m_camoList.OriginalMaterial) as Material;
            m_materialInstance.mainTexture = null;
            UpdateModelMaterials(model, m_camoList.OriginalMaterial, m_materialInstance);

            if (m_camoList.ReflectionMaterial != null)
            {
                m_reflectionMaterialInstance = Instantiate(m_camoList.ReflectionMaterial) as Material;
                m_reflectionMaterialInstance.mainTexture = null;
                UpdateModelMaterials(model, m_camoList.ReflectionMaterial, m_reflectionMaterialInstance);
            }
        }

        m_materialInstance.mainTexture = tex;
        if (m_reflectionMaterialInstance != null)
        {
            m_reflectionMaterialInstance.mainTexture = tex;
        }
    }

    /// <summary>
    /// Builds the destruction texture.
    /// </summary>
    /// <param name="tank">The tank.</param>
    /// <param name="useDefaultCamo">if set to <c>true</c> [use default camo].</param>
    public void BuildDestructionTexture(Tank tank, bool useDefaultCamo)
    {
        // The shared m_camoDef is overwritten here, so a later Build(model) uses this tank's
        // definition.
        m_camoDef = new CamoDefinition();
        m_camoDef.CamoIndex = tank.DefaultCamo;
        m_camoDef.SwatchIndex = tank.DefaultSwatch;
        m_camoDef.ColorOrderIndex = tank.DefaultSwatchOrder;

        if (!useDefaultCamo)
        {
            if (PersistentGameData.Instance != null) // Is null in the tutorial
            {
                m_camoDef = PersistentGameData.Instance.GetCamoCustomization(tank.ID);
            }
        }

        this.CamoList = tank.CamoList; // the camo definition is not saved per tank, the compositor could be used on any tank, even before a tank has been "selected" hence the camo list is passed as a parameter.

        int camoIndex = m_camoDef.CamoIndex;
        if (camoIndex < 0 || camoIndex >= CamoList.Camos.Count)
            camoIndex = 0;

        LoadTextures(camoIndex);

        // Compositing
        SetUpMaterials(camoIndex);

        BuildDestructionTexture();
    }

    /// <summary>
    /// Builds the destruction texture.
    /// </summary>
    public void BuildDestructionTexture()
    {
        // The first damage channel is set to 1 and the rest are cleared, and the spec mask is
        // turned off, which gives the wrecked look. SetUpMaterials restores the spec mask to 1 on
        // the next build.
        m_compositorMaterial.SetVector("_Damage1", new Vector4(1.0f, 0.0f, 0.0f, 0.0f));
            // Set all UVs to 0 so that the texture is on its "clean" side.
        m_compositorMaterial.SetFloat("_SpecMask", 0.0f);

        // These destroyed-state textures replace the camo's own base, damage and zone textures on
        // the shared compositor material until the next SetUpMaterials call.
        m_compositorMaterial.SetTexture("_MainTex", m_destroyedBaseTex);
        m_compositorMaterial.SetTexture("_DamageTex", m_destroyedDamageTex);
        m_compositorMaterial.SetTexture("_ZonesTex", m_destroyedZoneTex);

        if (m_destroyedTexture != null && m_destroyedTexture is Texture2D)
            Destroy(m_destroyedTexture);

        // This shifts the slot by 2 so the wreck would use a separate render target.
        // BakeTexture_original ignores the slot, so the shift only matters to the slot-based
        // BakeTexture.
        m_slot += 2;
        m_destroyedTexture = BakeTexture_original();
        m_slot -= 2;
    }

    /// <summary>
    /// Bakes the texture as of the last Build() operation.
    /// </summary>
    /// <returns>The texture.</returns>
    private Texture BakeTexture()
    {
        if (PersistentGameObject.Instance != null)
        {
            RenderTexture t = PersistentGameObject.Instance.CamoRTs[m_slot];

            // A target with a depth buffer is cleared to transparent black first, so nothing from
            // its previous use remains.
            if (t.depth > 0)
            {
                RenderTexture.active = t;
                GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
                RenderTexture.active = null;
            }

            Graphics.Blit(m_compositorMaterial.mainTexture, t, m_compositorMaterial);
            return t;
        }
        else if (m_targets != null)
        {
            var t = m_targets[m_slot];
            Graphics.Blit(m_compositorMaterial.mainTexture, t, m_compositorMaterial);
            return t;
        }

        return null;
    }

    /// <summary>
    /// Bakes the texture as of the last Build() operation.
    /// </summary>
    /// <returns>The texture.</returns>
    private Texture2D BakeTexture_original()
    {
        // Bake the texture
        RenderTexture temporaryTexture = RenderTexture.GetTemporary(1024, 1024, 0, RenderTextureFormat.ARGB32);
        Graphics.Blit(m_compositorMaterial.mainTexture, temporaryTexture, m_compositorMaterial);
        var texTarget = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
        RenderTexture.active = temporaryTexture;
        texTarget.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        // Compression runs on the CPU before Apply, which uploads the texture and regenerates
        // mipmaps.
        if (CompressOutput)
            texTarget.Compress(false);
        texTarget.Apply(true, MakeOutputReadable == false);
        RenderTexture.active = null;

        RenderTexture.ReleaseTemporary(temporaryTexture);

        return texTarget;
    }

    /// <summary>
    /// Updates the given model's materials to use the new material.     
    /// </summary>
    /// <param name="model">The model being updated.</param>
    /// <param name="fromMaterial">The material to be replaced.</param>
    /// <param name="toMaterial">The material being updated to.</param>
    void UpdateModelMaterials(GameObject model, Material fromMaterial, Material toMaterial)
    {
        if (model != null)
        {
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in renderers)
            {
                if (r != null)
                {
                    bool shouldUpdateModel = false;

                    var materials = r.sharedMaterials;

                    for (int index = 0; index < materials.Length; ++index)
                    {
                        // Materials are matched by name rather than by reference, so instances
                        // named like the original are also replaced. A null slot in
                        // sharedMaterials would throw here.
                        if (materials[index].name == fromMaterial.name)
                        {
                            materials[index] = toMaterial;
                            shouldUpdateModel = true;
                        }
                    }

                    if (shouldUpdateModel)
                    {
                        // Renderers are reassigned only when something actually changed, which
                        // avoids needless material writes.
                        r.sharedMaterials = materials;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets the colours.
    /// </summary>
    private void GetColors()
    {
        if (m_camoList.SwatchList != null)
        {
            // An out-of-range swatch index only logs a warning; the indexer below is still called
            // with it.
            if (m_camoDef.SwatchIndex < 0 || m_camoDef.SwatchIndex >= m_camoList.SwatchList.Swatches.Count)
                Debug.LogWarning("Swatch Index is out of range");
                
            SwatchItem swatch = m_camoList.SwatchList[m_camoDef.SwatchIndex];

            // reorder the colours
            Color[] colors = new Color[] {swatch.Color0, swatch.Color1, swatch.Color2};

            // Example: ColorOrder {2,0,1} maps Color2 to the first shader colour, Color0 to the
            // second and Color1 to the third.
            m_color0 = colors[m_camoDef.ColorOrder[0]];
            m_color1 = colors[m_camoDef.ColorOrder[1]];
            m_color2 = colors[m_camoDef.ColorOrder[2]];
        }
    }

    /// <summary>
    /// Called on destruction.
    /// </summary>
    private void OnDestroy()
    {
        if (Global == this)
            Global = null;
        
        // The pattern check is false for null and for RenderTextures, so only owned baked textures
        // are destroyed.
        if (m_texture is Texture2D)
            Destroy(m_texture);

        if (m_destroyedTexture is Texture2D)
            Destroy(m_destroyedTexture);

        Destroy(m_materialInstance);
        Destroy(m_reflectionMaterialInstance);

        if (m_compositorMaterial != null)
        {
            Destroy(m_compositorMaterial);
            m_compositorMaterial = null;
        }
    }

    /// <summary>
    /// Sets up the materials.
    /// </summary>
    /// <param name="camoIndex">Index of the camo.</param>
    private void SetUpMaterials(int camoIndex)
    {
        // Without an m_material template the compositor material stays null, and the calls below
        // throw.
        if (m_material != null && m_compositorMaterial == null)
            m_compositorMaterial = Instantiate(m_material) as Material;

        m_compositorMaterial.SetTexture("_MainTex", CamoTextures[2]);
        m_compositorMaterial.SetTexture("_CamoTex", CamoTextures[7]);
        m_compositorMaterial.SetTexture("_OverlayTex", CamoTextures[3]);
        m_compositorMaterial.SetTexture("_CombinedTex", CamoTextures[4]);
        m_compositorMaterial.SetTexture("_DamageTex", CamoTextures[5]);
        m_compositorMaterial.SetTexture("_ZonesTex", CamoTextures[6]);
        // The tile rate scales the camo pattern's UVs inside the compositor shader.
        m_compositorMaterial.SetTextureScale("_CamoTex", m_camoList.Camos[camoIndex].CamoTileRate);
            
        GetColors();
        m_compositorMaterial.SetColor("_Color", m_color0);
        m_compositorMaterial.SetColor("_Color2", m_color1);
        m_compositorMaterial.SetColor("_Color3", m_color2);

        // The sixteen damage values are packed four per vector: _Damage1 takes 0 to 3, _Damage2
        // takes 4 to 7, and so on. The Damages array must hold at least 16 entries.
        m_compositorMaterial.SetVector(
            "_Damage1",
            new Vector4(
                m_camoDef.Damages[0],
                m_camoDef.Damages[1],
                m_camoDef.Damages[2],
                m_camoDef.Damages[3]));
        m_compositorMaterial.SetVector(
            "_Damage2",
            new Vector4(
                m_camoDef.Damages[4],
                m_camoDef.Damages[5],
                m_camoDef.Damages[6],
                m_camoDef.Damages[7]));
        m_compositorMaterial.SetVector(
            "_Damage3",
            new Vector4(
                m_camoDef.Damages[8],
                m_camoDef.Damages[9],
                m_camoDef.Damages[10],
                m_camoDef.Damages[11]));
        m_compositorMaterial.SetVector(
            "_Damage4",
            new Vector4(
                m_camoDef.Damages[12],
                m_camoDef.Damages[13],
                m_camoDef.Damages[14],
                m_camoDef.Damages[15]));

        float polish = m_camoList.Camos[camoIndex].CamoPolish;
        m_compositorMaterial.SetFloat("_Polish", polish);
        // Reflection strength is scaled from the original material each time, so repeated builds
        // do not compound. Example: a base of 0.5 with polish 0.4 gives 0.7.
        m_materialInstance.SetFloat("_ReflectionStrength", m_camoList.OriginalMaterial.GetFloat("_ReflectionStrength")*(1.0f + polish));

        m_compositorMaterial.SetFloat("_SpecMask", 1.0f);
    }

    /// <summary>
    /// Loads the textures.
    /// </summary>
    /// <param name="camoIndex">Index of the camo.</param>
    public void LoadTextures(int camoIndex)
    {
        CamoTextures[2] = LoadTexture(CamoList.TextureSlot.Diffuse);
        CamoTextures[3] = LoadTexture(CamoList.TextureSlot.Overlay);
        CamoTextures[4] = LoadTexture(CamoList.TextureSlot.Combined);

        // The camo pattern is reloaded only when the index changes or it was released. The old
        // asset is unloaded first so two patterns are never held at once.
        if (camoIndex != m_currentIndex || CamoTextures[7] == null)
        {
            // The modulo keeps an index at or above Count inside range. A negative index stays
            // negative, and an empty camo list throws.
            camoIndex = camoIndex%m_camoList.Camos.Count;
            if (CamoTextures[7] != null)
            {
                Resources.UnloadAsset(CamoTextures[7]);
                CamoTextures[7] = null;
            }
            
            CamoTextures[7] = m_camoList.LoadCamo(camoIndex);
            m_currentIndex = camoIndex;
        }
    }

    /// <summary>
    /// Loads the texture.
    /// </summary>
    /// <param name="slot">The slot.</param>
    /// <returns></returns>
    public Texture2D LoadTexture(CamoList.TextureSlot slot)
    {
        if (m_camoList != null)
        {
            // A slot that is already loaded is reused even if m_camoList has since changed, so
            // switching lists needs ReleaseTextures first.
            if (CamoTextures[(int) slot] == null)
                CamoTextures[(int) slot] = m_camoList.LoadTexture(slot);
        }

        return CamoTextures[(int) slot];
    }

    public Texture2D LoadDefaultTexture()
    {
        LoadTexture(CamoList.TextureSlot.Default);
        return CamoTextures[0];
    }

    public Texture2D LoadPremiumTexture()
    {
        LoadTexture(CamoList.TextureSlot.Premium);
        return CamoTextures[1];
    }

    /// <summary>
    /// Releases the textures.
    /// </summary>
    /// <param name="slot">Texture to keep loaded</param>
    public void ReleaseTextures(int slot = -1)
    {
        // The compositor material is destroyed here, so the next SetUpMaterials clones a fresh one
        // from m_material.
        if (m_compositorMaterial != null)
        {
            Destroy(m_compositorMaterial);
            m_compositorMaterial = null;
        }

        if (CamoTextures != null)
        {
            Cheats.Log("CamoList::A tanks camo's are being cleared");
            
            for (int index = 0; index < CamoTextures.Length; ++index)
            {
                if (CamoTextures[index] != null)
                {
                    // A slot of -1 unloads every slot; any other value keeps that one slot loaded.
                    if(slot == -1 || (slot >= 0 && index != slot))
                    {
                        Texture2D targetTexture = CamoTextures[index];
                        CamoTextures[index] = null;
                        Resources.UnloadAsset(targetTexture);
                    }
                }
            }
        }

        // The camo list is cleared, so Build(model) does nothing until a new list is set.
        CamoList = null;
    }

    /// <summary>
    /// The camo texture currently in use.
    /// </summary>
    int m_currentIndex = -1;

    /// <summary>
    /// The colours in use.
    /// </summary>
    Color m_color0 = Color.white, m_color1 = Color.white, m_color2 = Color.white;

    /// <summary>
    /// The textures.
    /// </summary>
    Texture2D[] m_textures;

    /// <summary>
    /// The slot the currently targeted RT corresponds to
    /// </summary>
    private int m_slot;

    /// <summary>
    /// Compositor Material Instance
    /// </summary>
    private Material m_compositorMaterial;
}
