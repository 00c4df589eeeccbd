/*
 * Builds one campaign tier's page of mission buttons and tracks which is selected. SetupPage
 * creates a button for every mission of each ladder in the tier, skipping multiplayer challenges,
 * refreshes them and picks a default selection. Buttons report taps back through OnButtonClicked
 * and OnButtonDoubleClicked; changes of selection go out through OnSelectedButtonChanged and a
 * double tap on the selected button through OnDoubleClickButton. Setting CurrentDifficulty shows
 * only buttons whose mission StageIndex matches it, hiding the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tier's page of the campaign map: a button for each mission of the tier's ladders, showing
/// the missions of the current difficulty (their stage index).
/// </summary>
public class CampaignMapPage : MonoBehaviour
{
    [SerializeField] private CampaignMapButton m_buttonPrefab;
    [SerializeField] private UIGrid m_buttonGrid;
    [SerializeField] private UITexture m_mapTexture;
    [SerializeField] private UITexture m_flagTexture;
    [SerializeField] private UILabelLocalised m_titleLabel;

    /// <summary>
    /// Not raised for the default chosen in SetupPage, nor when the selection becomes null.
    /// </summary>
    public event Action<CampaignMapButton> OnSelectedButtonChanged;
    public event Action OnDoubleClickButton;

    private int m_tier;
    /// <summary>
    /// Starts at 0, so SetupPage shows the difficulty-0 missions until the property is set.
    /// </summary>
    private int m_currentDifficulty;
    private CampaignMap m_campaignMap;
    private CampaignMapButton m_selectedButton;
    private List<CampaignMapButton> m_buttons = new List<CampaignMapButton>();

    public int Tier { get { return m_tier; } }

    public CampaignMapButton SelectedButton { get { return m_selectedButton; } }

    /// <summary>
    /// Shows the missions of this difficulty; if the selected one is not among them, the first
    /// selectable one shown is selected instead.
    /// </summary>
    public int CurrentDifficulty
    {
        get { return m_currentDifficulty; }
        set
        {
            m_currentDifficulty = value;
            ShowDifficulty();
            // A selection that is still shown is kept; otherwise the default of the new difficulty
            // replaces it, even if that default is null.
            if (m_selectedButton == null || m_selectedButton.LadderMissionData.StageIndex != m_currentDifficulty)
            {
                SetSelectedButton(FindDefaultButton());
            }
        }
    }

    public void SetupPage(int tier, UIDraggablePanel dragPanel, CampaignMap.CampaignDisplayInfo displayInfo, MissionInfoPanel missionInfoPanel)
    {
        m_tier = tier;
        // The campaign map is found above the drag panel, and each button's Refresh uses it for
        // availability rules.
        m_campaignMap = NGUITools.FindInParents<CampaignMap>(dragPanel.gameObject);
        m_mapTexture.mainTexture = displayInfo.MapTexture;
        m_flagTexture.mainTexture = displayInfo.CampaignFlag;
        m_titleLabel.TextID = displayInfo.CampaignTitleID;

        List<LadderData> ladders = PersistentGameObject.Instance.LadderManager.Ladders;
        for (int i = 0; i < ladders.Count; ++i)
        {
            LadderData ladder = ladders[i];
            // Multiplayer challenge ladders never get buttons here, whatever their tier.
            if (ladder.Tier != tier || ladder.LadderType == LadderData.LadderMissionType.MultiplayerChallenge)
            {
                continue;
            }
            for (int mission = 0; mission < ladder.Missions.Count; ++mission)
            {
                CampaignMapButton button = Instantiate(m_buttonPrefab) as CampaignMapButton;
                Transform t = button.transform;
                // Assigning parent keeps world scale, which changes local scale under the grid;
                // saving and restoring it keeps the prefab's size.
                Vector3 localScale = t.localScale;
                t.parent = m_buttonGrid.transform;
                t.localScale = localScale;
                button.Setup(this, ladder, mission);
                UIDragPanelContents dragContents = button.GetComponent<UIDragPanelContents>();
                if (dragContents != null)
                {
                    dragContents.draggablePanel = dragPanel;
                }
                m_buttons.Add(button);
            }
        }
        // Refresh must run before FindDefaultButton, because CanSelectMission is only computed
        // there.
        RefreshPage();
        ShowDifficulty();
        // The field is set directly rather than through SetSelectedButton, so listeners are not
        // told of this first choice.
        m_selectedButton = FindDefaultButton();
        if (m_selectedButton != null)
        {
            m_selectedButton.Select(true);
        }
    }

    public void RefreshPage()
    {
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            m_buttons[i].Refresh(m_campaignMap);
        }
    }

    public void OnButtonClicked(CampaignMapButton button)
    {
        SetSelectedButton(button);
    }

    public void OnButtonDoubleClicked(CampaignMapButton button)
    {
        // A double tap acts only on the already selected button, which the first tap of the pair
        // normally selected.
        if (button == m_selectedButton && OnDoubleClickButton != null)
        {
            OnDoubleClickButton();
        }
    }

    private void SetSelectedButton(CampaignMapButton button)
    {
        m_selectedButton = button;
        // A null selection is stored but not announced, so listeners keep showing the previous
        // button.
        if (OnSelectedButtonChanged != null && button != null)
        {
            OnSelectedButtonChanged(button);
        }
    }

    private void ShowDifficulty()
    {
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            if (m_buttons[i].LadderMissionData.StageIndex == m_currentDifficulty)
            {
                m_buttons[i].Show();
            }
            else
            {
                m_buttons[i].Hide();
            }
        }
        // Hidden buttons leave gaps in the grid until it repositions, so it is flagged to lay out
        // again.
        m_buttonGrid.repositionNow = true;
    }

    /// <summary>
    /// The first selectable mission of the current difficulty, else its first mission, else null.
    /// </summary>
    private CampaignMapButton FindDefaultButton()
    {
        CampaignMapButton first = null;
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            CampaignMapButton button = m_buttons[i];
            // Buttons of other difficulties are skipped, so the result is always null or a shown
            // button.
            if (button.LadderMissionData.StageIndex != m_currentDifficulty)
            {
                continue;
            }
            if (button.CanSelectMission)
            {
                return button;
            }
            if (first == null)
            {
                first = button;
            }
        }
        return first;
    }
}
