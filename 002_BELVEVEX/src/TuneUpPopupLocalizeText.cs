using UnityEngine;

/// <summary>
/// Provides functionality to update a UILabel dependant on the count
/// of tune ups.
/// </summary>
public class TuneUpPopupLocalizeText : UILabelLocalised
{
    [SerializeField]
    private int m_amountOfTuneUps = 0;

    public int TuneUps
    {
        get
        {
            return m_amountOfTuneUps;
        }

        set
        {
            m_amountOfTuneUps = value;
        }
    }

    public override void RefreshText()
    {
        // No label means nothing is updated and no error is raised.
        if (m_label != null)
        {
            m_label.text = Localiser.Instance.GetString(m_textID, m_amountOfTuneUps);
        }
    }
}
