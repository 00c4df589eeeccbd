/*
 * Copies the serialized lightmap textures and light probes into the global LightmapSettings when
 * the object starts, then switches shaders to the colour lightmap keyword.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightmapDataScript : MonoBehaviour {

    [SerializeField]
    public List<Texture2D> m_lightmapTexturesFar = null;

    [SerializeField]
    public List<Texture2D> m_lightmapTexturesNear = null;

    [SerializeField]
    public LightProbes m_lightProbes = null;
	
	void Start () 
    {
        ApplyLightmapsToCurrentScene();
	}

    public void ApplyLightmapsToCurrentScene()
    {
        // Clearing first means a null far list leaves the scene with no lightmaps, and the probes
        // are left unchanged.
        LightmapSettings.lightmaps = new LightmapData[0];

        if (m_lightmapTexturesFar != null)
        {
			List<LightmapData> lightmapData = new List<LightmapData>();

			for (int i = 0; i < m_lightmapTexturesFar.Count; ++i)
			{
				LightmapData data = new LightmapData();

				data.lightmapFar = m_lightmapTexturesFar[i];

				// Near maps pair with far maps by index. With 3 far and 2 near maps, the third
				// entry gets only a far map, and any surplus near maps are ignored.
				if (m_lightmapTexturesNear != null && m_lightmapTexturesNear.Count > i)
				{
					data.lightmapNear = m_lightmapTexturesNear[i];
				}

				lightmapData.Add(data);
			}

			LightmapSettings.lightmaps = lightmapData.ToArray();

            // Also pass in any lightprobes
            if (m_lightProbes != null)
            {
                LightmapSettings.lightProbes = m_lightProbes;
            }
        }

        // Change the shader property to account for a change
		Shader.EnableKeyword("COLOR_LIGHTMAP");
		Shader.DisableKeyword("GREY_LIGHTMAP");
    }
	
    
}
