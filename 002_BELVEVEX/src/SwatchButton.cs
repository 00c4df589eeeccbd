using UnityEngine;

/// <summary>
/// Swatch button of the older personalise screen: a name and the swatch's three colours in the
/// tank's colour order, with a selection highlight.
/// </summary>
public class SwatchButton : MonoBehaviour
{
    [SerializeField] private UILabel m_nameLabel;
    [SerializeField] private UISprite m_color0;
    [SerializeField] private UISprite m_color1;
    [SerializeField] private UISprite m_color2;
    [SerializeField] private GameObject m_selectedRoot;

    public void Setup(string swatchName)
    {
        m_nameLabel.text = swatchName;
        Deselect();
    }

    public void SetSwatchColours(SwatchItem swatchItem, CamoDefinition camoDefinition, int colourOrder)
    {
        Color[] colors = new Color[] { swatchItem.Color0, swatchItem.Color1, swatchItem.Color2 };
        int[] colorIndices = camoDefinition.GetColorOrderIndices(colourOrder);
        m_color0.color = colors[colorIndices[0]];
        m_color1.color = colors[colorIndices[1]];
        m_color2.color = colors[colorIndices[2]];
    }

    public void Select()
    {
        m_selectedRoot.SetActive(true);
    }

    public void Deselect()
    {
        m_selectedRoot.SetActive(false);
    }
}
