/*
 * Tints a group of renderers and text meshes for a reload pulse. Start gathers the targets, keeps
 * only those whose names start with the prefix when one is set, and moves renderers carrying a
 * TextMesh into a separate text list. It then records each target's starting colour, sprites first
 * and text after. Pulse blends every target from its starting colour, or from the reloading colour
 * while Reloading is set, toward the pulse colour by TweenBase's TweenValue. Constant applies the
 * starting or reloading colour directly. Both rely on the lists and colours that Start builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReloadPulse : TweenBase
{
    [SerializeField]
    private string m_prefix;

    [SerializeField]
    private Renderer[] m_pulseSprites;

    [SerializeField]
    private bool m_allSprites = true;

    private List<TextMesh> m_text;

    private List<Renderer> m_sprites;

    [SerializeField]
    private Color m_pulseColor = Color.white;

    [SerializeField]
    private Color m_reloadingColor = Color.red;

    private Color[] m_colors;

    public bool Reloading
    {
        get; set;
    }

    private void Start()
    {
        if (m_allSprites)
        {
            // Passing true includes renderers on inactive children as well.
            m_sprites = new List<Renderer>(gameObject.GetComponentsInChildren<Renderer>(true));
        }
        else
        {
            m_sprites = new List<Renderer>(m_pulseSprites);
        }

        if (!string.IsNullOrEmpty(m_prefix))
        {
            for (int i = 0; i < m_sprites.Count; i++)
            {
                // Null entries pass this filter and are dropped in the next loop; the index steps
                // back after each removal so the element shifted into slot i is not skipped.
                if (m_sprites[i] != null && !m_sprites[i].name.StartsWith(m_prefix))
                {
                    m_sprites.RemoveAt(i);
                    i--;
                }
            }
        }

        m_text = new List<TextMesh>();
        for (int i = 0; i < m_sprites.Count; i++)
        {
            if (m_sprites[i] != null)
            {
                TextMesh t = m_sprites[i].gameObject.GetComponent<TextMesh>();
                if (t != null)
                {
                    m_text.Add(t);
                    // A renderer that carries a TextMesh is coloured through the TextMesh, so it
                    // leaves the sprite list.
                    m_sprites.RemoveAt(i);
                    i--;
                }
            }
            else
            {
                m_sprites.RemoveAt(i);
                i--;
            }
        }

        // The colour array mirrors both lists back to back: with 3 sprites and 2 texts it has 5
        // slots, and text 0 sits at index 3.
        m_colors = new Color[m_sprites.Count + m_text.Count];

        for (int i = 0; i < m_sprites.Count; i++)
        {
            if (m_sprites[i] is SpriteRenderer)
            {
                m_colors[i] = ((SpriteRenderer)m_sprites[i]).color;
            }
            else
            {
                // Non-sprite renderers are read from sharedMaterial, but Pulse and Constant write
                // through .material, which gives the renderer its own material instance.
                m_colors[i] = m_sprites[i].sharedMaterial.color;
            }
        }

        for (int i = 0; i < m_text.Count; i++)
        {
            m_colors[m_sprites.Count + i] = m_text[i].color;
        }
    }

    public void Pulse()
    {
        float tweenValue = TweenValue;

        for (int i = 0; i < m_colors.Length; i++)
        {
            // While Reloading is set, every target blends from the same reloading colour, ignoring
            // its own starting colour.
            Color original = Reloading ? m_reloadingColor : m_colors[i];
            if (i < m_sprites.Count)
            {
                if (m_sprites[i] is SpriteRenderer)
                {
                    ((SpriteRenderer)m_sprites[i]).color = Color.Lerp(original, m_pulseColor, tweenValue);
                }
                else
                {
                    m_sprites[i].material.color = Color.Lerp(original, m_pulseColor, tweenValue);
                }
            }
            else
            {
                m_text[i - m_sprites.Count].color = Color.Lerp(original, m_pulseColor, tweenValue);
            }
        }
    }

    public void Constant()
    {
        for (int i = 0; i < m_colors.Length; i++)
        {
            Color original = Reloading ? m_reloadingColor : m_colors[i];
            if (i < m_sprites.Count)
            {
                if (m_sprites[i] is SpriteRenderer)
                {
                    ((SpriteRenderer)m_sprites[i]).color = original;
                }
                else
                {
                    m_sprites[i].material.color = original;
                }
            }
            else
            {
                m_text[i - m_sprites.Count].color = original;
            }
        }
    }
}
