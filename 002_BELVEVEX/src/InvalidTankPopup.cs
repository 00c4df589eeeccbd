/*
 * Tells the player that the current tank can't be used and lists the tanks that can. The allowed
 * list comes from the static BattleSettings, which must be assigned before Open runs.
 */
using System.Text;
using UnityEngine;

public class InvalidTankPopup : Popup
{
    #region Static Properties

    public static BattleSettings BattleSettings
    {
        get;
        set;
    }

    #endregion

    #region Serialize Fields

    [SerializeField] UILabelLocalised
                        m_bodyLabel;

    [SerializeField] string
                        m_popupBodyID = "id_ladders_invalidtankpopup_body";

    #endregion

    #region Public Fields

    public string BodyText
    {
        get
        {
            return m_bodyLabel.Text;
        }
        set
        {
            m_bodyLabel.TextID = value;
        }
    }

    #endregion

    #region Public Methods

    public override void Open()
    {
        PlayerTank[] _validTanks = BattleSettings.m_validTanks;
        string _currentTankDescription = PersistentGameData.Instance.CurrentTank.Description;
        string _validTankDescriptions = string.Empty;

        // Joins the descriptions with commas, using " or " before the last one. For A, B, C, index
        // 0 adds ", ", index 1 adds " or " and index 2 adds nothing, giving "A, B or C". A single
        // tank gives just its name, and an empty array gives an empty string.
        for (int i = 0; i < _validTanks.Length; i++)
        {
            _validTankDescriptions += _validTanks[i].Description;

            if (i < (_validTanks.Length - 2))
            {
                _validTankDescriptions += ", ";
            }
            else if (i < (_validTanks.Length - 1))
            {
                _validTankDescriptions += " or ";
            }
        }

        // The current tank fills the first format argument and the list of valid tanks fills the
        // second.
        BodyText = Localiser.Instance.GetString(m_popupBodyID, new object[] { _currentTankDescription, _validTankDescriptions });
    }

    void OnConfirmClicked(GameObject button)
    {
        Close();
    }

    void OnCloseClicked(GameObject button)
    {
        Close();
    }

    #endregion
}
