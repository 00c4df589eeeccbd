/*
 * Explains that the current tank's stats don't meet a ladder mission's limits. Open reads the
 * limits from the static MissionData, which must be assigned first. It builds two localised
 * sentences: one gives the tank's current value for each limited stat, the other gives the limits
 * themselves. Both are passed as format arguments into the body text.
 */
using System.Text;
using UnityEngine;

public class InvalidTankUpgradesPopup : Popup
{
    #region Static Properties

    public static LadderMissionData MissionData
    {
        get;
        set;
    }

    #endregion


    #region Serialize Fields

    [SerializeField] UILabelLocalised
                        m_bodyLabel;

    [SerializeField] string
                        m_popupBodyID = "id_ladders_invalidupgradepopup_body";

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
        // A stat counts as limited when its min or its max is nonzero, so zero means no limit on
        // that side.
        bool _isAttackSet = MissionData.MinAttack != 0 || MissionData.MaxAttack != 0;
        bool _isDefenseSet = MissionData.MinDefense != 0 || MissionData.MaxDefense != 0;
        bool _isAimingSet = MissionData.MinAiming != 0 || MissionData.MaxAiming != 0;
        bool _isRecoilSet = MissionData.MinRecoil != 0 || MissionData.MaxRecoil != 0;

        // The current value of a stat is its default property plus its upgrade property, looked up
        // under the same key.
        int _currentAttack = PersistentGameData.Instance.CurrentTank.GetValueForDefaultProperty("UIBAR1") + PersistentGameData.Instance.CurrentTank.GetValueForUpgradeProperty("UIBAR1");
        int _currentDefense = PersistentGameData.Instance.CurrentTank.GetValueForDefaultProperty("UIBAR2") + PersistentGameData.Instance.CurrentTank.GetValueForUpgradeProperty("UIBAR2");
        int _currentAiming = PersistentGameData.Instance.CurrentTank.GetValueForDefaultProperty("UIBAR3") + PersistentGameData.Instance.CurrentTank.GetValueForUpgradeProperty("UIBAR3");
        int _currentRecoil = PersistentGameData.Instance.CurrentTank.GetValueForDefaultProperty("UIBAR4") + PersistentGameData.Instance.CurrentTank.GetValueForUpgradeProperty("UIBAR4");

        string _and = " " + Localiser.Instance.GetString("id_ladders_and") + " ";

        string _currentStats = string.Empty;

        // The " and " separator is appended only when a later stat is also limited, so the text
        // never ends with a separator. For example, with only attack at 12 and recoil at 7
        // limited, the text reads "12 <stat 1 name> and 7 <stat 4 name>".
        if (_isAttackSet)
        {
            _currentStats += _currentAttack + " " + Localiser.Instance.GetString("id_upgrades_stat_1_name") + (_isDefenseSet || _isAimingSet || _isRecoilSet ? _and : string.Empty);
        }
        if (_isDefenseSet)
        {
            _currentStats += _currentDefense + " " + Localiser.Instance.GetString("id_upgrades_stat_2_name") + (_isAimingSet || _isRecoilSet ? _and : string.Empty);
        }
        if (_isAimingSet)
        {
            _currentStats += _currentAiming + " " + Localiser.Instance.GetString("id_upgrades_stat_3_name") + (_isRecoilSet ? _and : string.Empty);
        }
        if (_isRecoilSet)
        {
            _currentStats += _currentRecoil + " " + Localiser.Instance.GetString("id_upgrades_stat_4_name");
        }


        string _greaterThan = " " + Localiser.Instance.GetString("id_ladders_greater_than") + " ";
        string _lessThan = " " + Localiser.Instance.GetString("id_ladders_less_than") + " ";

        string _statConditions = string.Empty;

        // For each stat the minimum is listed before the maximum. The separator after a minimum
        // also checks that stat's own maximum. For example, MinAttack 5 and MaxAttack 10 with
        // nothing else set give "<stat 1 name> greater than 5 and <stat 1 name> less than 10".
        if (MissionData.MinAttack != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_1_name") + _greaterThan + MissionData.MinAttack + (_isDefenseSet || _isAimingSet || _isRecoilSet || MissionData.MaxAttack != 0 ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MaxAttack != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_1_name") + _lessThan + MissionData.MaxAttack + (_isDefenseSet || _isAimingSet || _isRecoilSet ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MinDefense != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_2_name") + _greaterThan + MissionData.MinDefense + (_isAimingSet || _isRecoilSet || MissionData.MaxDefense != 0 ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MaxDefense != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_2_name") + _lessThan + MissionData.MaxDefense + (_isAimingSet || _isRecoilSet ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MinAiming != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_3_name") + _greaterThan + MissionData.MinAiming + (_isRecoilSet || MissionData.MaxAiming != 0 ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MaxAiming != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_3_name") + _lessThan + MissionData.MaxAiming + (_isRecoilSet ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        if (MissionData.MinRecoil != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_4_name") + _greaterThan + MissionData.MinRecoil + (MissionData.MaxRecoil != 0 ? " " + Localiser.Instance.GetString("id_ladders_and") + " " : string.Empty);
        }
        // Recoil's maximum is the last possible condition, so it never takes a separator.
        if (MissionData.MaxRecoil != 0)
        {
            _statConditions += Localiser.Instance.GetString("id_upgrades_stat_4_name") + _lessThan + MissionData.MaxRecoil;
        }

        // The conditions fill the first format argument and the current stats fill the second.
        BodyText = Localiser.Instance.GetString(m_popupBodyID, new object[] { _statConditions, _currentStats });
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
