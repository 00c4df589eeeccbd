using UnityEngine;

public class SwatchButtonNew : MonoBehaviour 
{
	[SerializeField] private UISprite m_color0;
	[SerializeField] private UISprite m_color1;
	[SerializeField] private UISprite m_color2;
	[SerializeField] private UILabelLocalised m_swatchDescriptionLabel;
    [SerializeField] private Animation m_animation;
    [SerializeField] private AnimationClip m_fadeInClip;
    [SerializeField] private AnimationClip m_fadeOutClip;

    /// <summary>
    /// Position of this swatch in the personalise screen's swatch lists, set by Setup.
    /// </summary>
    public int SwatchIndex { get { return m_swatchIndex; } }

    private SwatchItem m_swatchItem;
    private int m_swatchIndex;
    private bool m_isSelected;

    /// <summary>
    /// Sets up the swatch item.
    /// </summary>
    /// <param name="descriptionID">Name of the swatch.</param>
    /// <param name="swatchItem">The swatch information.</param>
    /// <param name="swatchIndex">The index of the in the personalise screen's swatch lists.</param>
    /// <param name="isSelected">Whether the swatch should start as being selected.</param>
    public void Setup(string descriptionID, SwatchItem swatchItem, int swatchIndex, bool isSelected)
    {
		m_swatchItem = swatchItem;
        m_swatchDescriptionLabel.TextID = descriptionID;
        m_swatchIndex = swatchIndex;
        m_isSelected = isSelected;

        m_animation.clip = isSelected ? m_fadeInClip : m_fadeOutClip;
        // Jumps the chosen clip to its end so the start state shows with no fade.
        foreach (AnimationState animationState in m_animation)
        {
            animationState.time = animationState.length;
        }
        m_animation.Play();
    }

	/// <summary>
	/// Sets the colours of the swatch using a CamoDefinition.
	/// </summary>
	/// <param name="camoDefinition">Camo definition.</param>
	public void SetSwatchColours(CamoDefinition camoDefinition)
	{
		Color[] colors = new Color[]{ m_swatchItem.Color0, m_swatchItem.Color1, m_swatchItem.Color2 };
		m_color0.color = colors [camoDefinition.ColorOrder [0]];
		m_color1.color = colors [camoDefinition.ColorOrder [1]];
		m_color2.color = colors [camoDefinition.ColorOrder [2]];
	}

	/// <summary>
	/// Sets the colours of the swatch using a CamoDefinition and a colour order.
	/// </summary>
	/// <param name="camoDefinition">Camo definition.</param>
	/// <param name="colourOrder">Colour order.</param>
	public void SetSwatchColours(CamoDefinition camoDefinition, int colourOrder)
	{
		Color[] colors = new Color[]{ m_swatchItem.Color0, m_swatchItem.Color1, m_swatchItem.Color2 };
		// Turns the order index into three indices into the three swatch colours.
		int[] colorIndices = camoDefinition.GetColorOrderIndices(colourOrder);
		m_color0.color = colors[colorIndices[0]];
		m_color1.color = colors[colorIndices[1]];
		m_color2.color = colors[colorIndices[2]];
	}

    /// <summary>
    /// Starts the animation to have the swatch begin to fade in.
    /// </summary>
    public void Select()
    {
        // Guarded so a repeat call does not restart the fade-in.
        if (!m_isSelected)
        {
            m_animation.clip = m_fadeInClip;
            m_animation.Play();
            m_isSelected = true;
        }
    }

    /// <summary>
    /// Starts the animation to have the swatch begin to fade out.
    /// </summary>
    public void Deselect()
    {
        if (m_isSelected)
        {
            m_animation.clip = m_fadeOutClip;
            m_animation.Play();
            m_isSelected = false;
        }
    }
}
