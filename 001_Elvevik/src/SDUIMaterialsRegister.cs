using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps registry of UI Textures, so they can be unloaded later.
/// </summary>
public class SDUIMaterialsRegister
{
  /// <summary>
  /// A set, so registering the same material twice still unloads it once.
  /// </summary>
  static HashSet<Material> s_dangerousMaterials;

  // The atlases we care about.
  static HashSet<string> s_dangerousTextureNames;

  /// <summary>
  /// The static constructor fills both sets before the first register or unload.
  /// </summary>
  static SDUIMaterialsRegister()
  {
    s_dangerousMaterials = new HashSet<Material>();

    s_dangerousTextureNames = new HashSet<string>()
    {
        "Characters",
        "Characters2",
        "main_bkgd_01",
        "Splash_2",
        
        // Maps
        "map_c1",
        "map_c2",
        "map_c3",
        "map_c4",
        "map_c5",
        
        "UncompressedAtlas"
    };
  }

  /// <summary>
  /// Registers a Material that is used to draw a Sprite or a Panel.
  /// Intended to be used when we load up the sprite dynamically.
  /// e.g. Scroll Dialogs / Gauntlet Narrative / Reveal Rewards carousel &c.
  /// </summary>
  /// <param name="dangerousMaterial"></param>
  public static void RegisterMaterial(Material dangerousMaterial)
  {
    if (dangerousMaterial != null)
    {
      // Only materials whose main texture name exactly matches a listed name are kept; other materials are
      // ignored.
      if(dangerousMaterial.mainTexture != null && s_dangerousTextureNames.Contains(dangerousMaterial.mainTexture.name))
      {
        s_dangerousMaterials.Add(dangerousMaterial);
      }
    }
  }

  /// <summary>
  /// Unload UI Textures
  /// Before called this method, we need to ensure all these textures are unloaded from UI Prefab or UI Sprites.
  /// In GameScreen exit we need call this method.
  /// However in UI since we have DialogSetTransition to resume previous dialog 
  /// we need to find a way to postpone the unload until the UI restored in RestoreConditions so 
  /// the previous dialog wouldn't show blank texture.
  /// </summary>
  public static void UnloadTextures()
  {
    foreach (Material mat in s_dangerousMaterials)
    {
      // The texture is reached through the material, so it is unloaded first.
      Resources.UnloadAsset(mat.mainTexture);
      Resources.UnloadAsset(mat);
    }

    // No recover should use it until we load this list back.
    s_dangerousMaterials.Clear();
  }
}
