/*
 * Shows a paged leaderboard screen with a global view and a friends view, filled by asynchronous
 * leaderboard service calls. EnableScreen resets the labels and starts a refresh. When no friends
 * list is cached, it fetches that list first so friend rows can be highlighted. RefreshLeaderboard
 * clears the old rows, saves the state and mode for a later retry, shows the spinner and locks
 * navigation until a callback arrives. Callbacks pass the returned view to UpdateEntries, which
 * spawns one row per record and unlocks navigation. In the global view, dragging past the panel
 * bounds moves one page forward or back, and Update flags row visibility against the panel's clip
 * range every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MobileGameServices.DtoModels;

using Elvevik.MGS.MGSClient;

public class ChallengeLeaderboard : MonoBehaviour, IFrontendScreen {
    
    /// <summary>
    /// Parsed once by EnableScreen into m_leaderboardGuid; the string must be in a format
    /// System.Guid accepts or the constructor throws.
    /// </summary>
    [SerializeField] private string m_leaderboardID = "00000000-0000-0000-0000-000000000000";
    
    /// <summary>
    /// Page size sent to every GetScores and GetTopRecords request and used as the divisor when
    /// working out which page holds the player's rank, so it must be at least 1.
    /// </summary>
    [SerializeField] private int m_numRecordsPerPage = 3;
    
    [SerializeField] private LeaderboardEntry m_leaderboardEntryPrefab;
    
    [SerializeField] private UIDraggablePanel m_dragPanel;
    
    [SerializeField] private UIGrid m_leaderboardGrid;
    
    /// <summary>
    /// Every label in this array shows the same rank text and is reset to "-" on enable.
    /// </summary>
    [SerializeField] private UILabel[] m_currentRankLabels;
    
    [SerializeField] private UILabel m_currentLeaderboardPtsLabel;
    
    [SerializeField] private UILabel m_totalActivePlayersLabel;
    
    [SerializeField] private GameObject m_friendsButton;
    
    [SerializeField] private GameObject m_globalButton;
    
    [SerializeField] private GameObject m_friendsTitle;
    
    [SerializeField] private GameObject m_globalTitle;
    
    [SerializeField] private GameObject m_fullLoadingSpinner;
    
    [SerializeField] private GameObject m_lbRetrieveErrorRoot;
    
    [SerializeField] private Transform m_rankAnchor;
    
    [SerializeField] private Transform m_playerNameAnchor;
    
    [SerializeField] private Transform m_pointsAnchor;
        
    /// <summary>
    /// Locked while a request is in flight, then unlocked when results arrive and by several error
    /// branches.
    /// </summary>
    [SerializeField] private UIButtonDisable[] m_navigationalButtons;
    
    /// <summary>
    /// Supplies the leaderboard GUID that every request in RefreshLeaderboard uses.
    /// </summary>
    [SerializeField] private MultiplayerChallengeSelector m_challengeSelector;
    
    /// <summary>
    /// Smallest drag overshoot that OnLeaderboardDragFinished treats as a page change; smaller
    /// overshoots leave the page unchanged.
    /// </summary>
    [SerializeField] private float m_pagingSensitivity = 0.001f;
    
    /// <summary>
    /// Rows currently spawned under the grid; null until the first refresh, and replaced with a new
    /// list on each RefreshLeaderboard after ClearCurrentEntries destroys the old rows.
    /// </summary>
    private List<LeaderboardEntry> m_leaderboardEntries;
    
    /// <summary>
    /// Friends keyed by user id, holding only those whose game data shows the game installed; null
    /// means no successful fetch yet, which makes EnableScreen and OnRefreshPressed fetch friends
    /// first.
    /// </summary>
    private Dictionary<int, UserDTO> m_cachedFriends;
    
    private Guid m_leaderboardGuid = Guid.Empty;
    
    private LeaderboardState m_leaderboardState;
    
    /// <summary>
    /// 1-based page index for the global view; the drag handler keeps it between 1 and
    /// m_totalPages.
    /// </summary>
    private int m_currentPage = 1;
    
    /// <summary>
    /// Page count from the last global response; 0 until then, which blocks paging forward.
    /// </summary>
    private int m_totalPages  = 0;
    
    /// <summary>
    /// True while a request chain is pending; EnableScreen starts no new refresh while it is set.
    /// </summary>
    private bool m_isRefreshingEntries = false;
	
	/// <summary>
	/// State and mode of the latest RefreshLeaderboard call, replayed by OnRefreshPressed after an
	/// error.
	/// </summary>
	private LeaderboardState	m_errorRefreshState;
	
    private LeaderboardRefresh	m_errorRefreshMode;
	
	
	/// <summary>
	/// Which view is shown; the drag handler pages only in Global.
	/// </summary>
	private enum LeaderboardState {
        Global,
        Friends
    }
    
    /// <summary>
    /// Me loads the page holding the player's rank, Top loads page 1 and Page loads m_currentPage;
    /// the Friends branch of RefreshLeaderboard handles only Me.
    /// </summary>
    private enum LeaderboardRefresh {
        Me,
        Top,
        Page
    }
    
    // Events ____________________________________________________________________________
    
    public void EnableScreen(IScreenSetupParams parameters) {
        gameObject.SetActive(true);
        
        EnableLeaderboardError(false);
        
        // Every enable starts in the global view, whatever was shown last time.
        m_leaderboardState = LeaderboardState.Global;
        
        if (m_leaderboardGuid == Guid.Empty) {
            m_leaderboardGuid = new Guid(m_leaderboardID);
        }
        
        // Skips a second request when one started earlier is still pending, for example when the
        // screen is re-enabled before a callback returns.
        if (!m_isRefreshingEntries) {
            if (m_cachedFriends == null) {
                RefreshLeaderboardAndFriends(LeaderboardRefresh.Me);
            }
            else {
                RefreshLeaderboard(LeaderboardRefresh.Me);
            }
        }
        
        // Syncs the buttons and titles to the Global state set above.
        UpdateScreenElements();
        
        // Placeholders stay until the global Me callback fills rank, points and total players; the
        // other refresh paths never write these labels.
        for (int i = 0; i < m_currentRankLabels.Length; ++i) {
            m_currentRankLabels[i].text = "-";
        }
        m_currentLeaderboardPtsLabel.text = "-";
        m_totalActivePlayersLabel.text = "-";
        
        // Paired with the removal in DisableScreen so handlers do not stack, as long as every
        // enable is followed by a disable.
        m_dragPanel.onDragFinished += OnLeaderboardDragFinished;
    }
    
    public void EnterScreen() {
        ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Off;
    }
    
    public void ExitScreen() {}
    
    public void DisableScreen() {
        m_dragPanel.onDragFinished -= OnLeaderboardDragFinished;
        
        gameObject.SetActive(false);
    }
    
    public void PlayEnterAnimation() {
	}
    
    public void PlayExitAnimation() {
	}
    
    private void Update() {
        // Rows scroll in and out of the clipped panel, so visibility is checked every frame.
        UpdateVisibility();
    }
    
    // Private Methods ____________________________________________________________________

    private void RefreshLeaderboardAndFriends(LeaderboardRefresh refreshType) {
        // Shows the spinner and locks navigation before the friends request so no other refresh
        // can start while it runs.
        m_fullLoadingSpinner.SetActive(true);
        m_isRefreshingEntries = true;
        EnableNavigationalButtons(false);
        
        MGS.Instance.Friends.GetFriends((List<UserDTO> friends, bool success, MGSStatusCode code) => {
            if (success) {
                // A fresh dictionary replaces any earlier cache; Add throws if the response holds
                // the same id twice.
                m_cachedFriends = new Dictionary<int, UserDTO>();
                
                for (int i = 0; i < friends.Count; ++i) {
                    // Friends without game data or without the game installed are left out, so
                    // their rows get no friend highlight.
                    if (friends[i].GameData != null && friends[i].GameData.Installed) {
                        m_cachedFriends.Add(friends[i].Id, friends[i]);
                    }
                }
                
                // The leaderboard is requested only after friends are known, so UpdateEntries can
                // mark friend rows.
                RefreshLeaderboard(refreshType);
            } else {
                // A retry through OnRefreshPressed runs the whole sequence again.
                m_isRefreshingEntries = false;
                m_fullLoadingSpinner.SetActive(false);
                EnableLeaderboardError(true);
                EnableNavigationalButtons(true);
            }
        });
    }
    
    private void RefreshLeaderboard(LeaderboardRefresh refreshType) {
        // Old rows are destroyed before the request, so the previous page is not shown under the
        // spinner.
        ClearCurrentEntries();
        
        EnableLeaderboardError(false);
        
        // Saved before the request so OnRefreshPressed can repeat this exact call if it fails.
        m_errorRefreshState = m_leaderboardState;
        m_errorRefreshMode = refreshType;
        
        EnableNavigationalButtons(false);
		m_fullLoadingSpinner.SetActive(true);
        m_isRefreshingEntries = true;
        
        // A new list for each refresh; UpdateEntries appends the rows it spawns.
        m_leaderboardEntries = new List<LeaderboardEntry>();
        
        switch (m_leaderboardState) {
        case LeaderboardState.Global:
            if (refreshType == LeaderboardRefresh.Me) {
                MGS.Instance.Leaderboards.GetMyScore(m_challengeSelector.RankedLeaderboardGUID, (LeaderboardRecord myRecord, bool myRecordSuccess, MGSStatusCode code) => {
                    if (myRecordSuccess) {
                        if (myRecord != null && myRecord.Entry != null) {
                            // Ranks are 1-based; a 0-based index makes page boundaries fall on
                            // exact multiples of the page size.
                            int myIndex = myRecord.Entry.Rank - 1;
                            
                            // With 3 records per page, rank 7 gives index 6, 6/3 = 2, plus 1 =
                            // page 3 (ranks 7 to 9); rank 6 gives index 5, 5/3 floored to 1, plus
                            // 1 = page 2.
                            int pageIndex = Mathf.FloorToInt(myIndex / (float)m_numRecordsPerPage) + 1;
                            
                            // A second request fetches the page holding the player's rank; on
                            // success it also fills in the player's rank, points and the total
                            // entry count.
                            MGS.Instance.Leaderboards.GetScores(m_challengeSelector.RankedLeaderboardGUID, m_numRecordsPerPage, pageIndex, (LeaderboardViewDTO leaderboardView,
                                                                                        bool scoresSuccess, 
                                                                                        MGSStatusCode scoresResponseCode) => {
                                if (scoresSuccess) {
                                    UpdateEntries(leaderboardView);
                                    m_totalActivePlayersLabel.text = leaderboardView.TotalEntriesCount.ToString();
                                    m_currentPage = pageIndex;
                                    m_totalPages = leaderboardView.PagesCount;
                                    for (int i = 0; i < m_currentRankLabels.Length; ++i) {
                                        m_currentRankLabels[i].text = myRecord.Entry.Rank.ToString();
                                    }
                                    m_currentLeaderboardPtsLabel.text = myRecord.Entry.Value.ToString();
                                } else {
                                    EnableLeaderboardError(true);
                                    EnableNavigationalButtons(true);
                                }
                            });
                        } else {
                            // With no record for the player, the view falls back to the top of the
                            // board through a recursive refresh in Top mode.
                            RefreshLeaderboard(LeaderboardRefresh.Top);
                        }
                    } else {
                        EnableLeaderboardError(true);
                    }
                    
                    // These run as soon as the GetMyScore callback finishes, while the nested
                    // GetScores request may still be pending.
                    m_isRefreshingEntries = false;
                    m_fullLoadingSpinner.SetActive(false);
                });
            } else if (refreshType == LeaderboardRefresh.Top) {
                // m_totalPages is taken from the top records view so paging forward works.
                MGS.Instance.Leaderboards.GetTopRecords(m_challengeSelector.RankedLeaderboardGUID, m_numRecordsPerPage, (LeaderboardViewDTO leaderboardView,
                                                                                       bool success, MGSStatusCode code) => {
                    if (success) {
                        UpdateEntries(leaderboardView);
                        // Top always shows page 1, so dragging backwards does nothing from here.
                        m_currentPage = 1;
                        m_totalPages = leaderboardView.PagesCount;
                    } else {
                        EnableLeaderboardError(true);
                        EnableNavigationalButtons(true);
                    }
                    
                    m_isRefreshingEntries = false;
                    m_fullLoadingSpinner.SetActive(false);
                });
            } else if (refreshType == LeaderboardRefresh.Page) {
                Debug.Log("Changing page: " + m_currentPage);
				
                // The drag handler has already changed m_currentPage before this call.
                MGS.Instance.Leaderboards.GetScores(m_challengeSelector.RankedLeaderboardGUID, m_numRecordsPerPage,
                                                    m_currentPage,
                                                    (LeaderboardViewDTO leaderboardView, bool success, MGSStatusCode code) => {
                    if (success) {
                        UpdateEntries(leaderboardView);
                        // The page count is read again so paging limits follow the board's current
                        // size.
                        m_totalPages = leaderboardView.PagesCount;
                    } else {
                        EnableLeaderboardError(true);
                        EnableNavigationalButtons(true);
                    }
                    
                    m_isRefreshingEntries = false;
                    m_fullLoadingSpinner.SetActive(false);
                });
            }
            break;
        case LeaderboardState.Friends:
            if (refreshType == LeaderboardRefresh.Me) {
                // The friends view gets the player and friends in one call with no paging;
                // m_currentPage and m_totalPages keep their last global values.
                MGS.Instance.Leaderboards.GetMeAndFriends(m_challengeSelector.RankedLeaderboardGUID, 
                                                          (LeaderboardViewDTO leaderboardView, bool success, MGSStatusCode code) => {
                    if (success) {
                        UpdateEntries(leaderboardView);
                    } else {
                        EnableLeaderboardError(true);
                        EnableNavigationalButtons(true);
                    }
                    
                    m_isRefreshingEntries = false;
                    m_fullLoadingSpinner.SetActive(false);
                });
            }
            break;
        }
        
        // Asks the grid to lay out again straight away; the callbacks above add the new rows
        // later.
        m_leaderboardGrid.repositionNow = true;
        m_leaderboardGrid.Reposition();
    }
    
    private void UpdateEntries(LeaderboardViewDTO leaderboardView) {
        bool isInLeaderboard = false;
        
        // Finds the player's own record by user id; records without a user never match, and
        // myRecord is null when the player is not on this page.
        LeaderboardRecord myRecord = leaderboardView.Entries.Find ( (LeaderboardRecord record) => {
            return (record.User != null) && (record.User.Id == MGS.Instance.User.Id);
        });
        
        for (int i = 0; i < leaderboardView.Entries.Count; ++i) {
            LeaderboardEntry entry = Instantiate(m_leaderboardEntryPrefab) as LeaderboardEntry;
            entry.Record = leaderboardView.Entries[i];
            entry.transform.parent = m_leaderboardGrid.transform;
            entry.transform.localScale = Vector3.one;
            
            // Priority is Me, then Friend, then Normal; rows stay Normal while the friends cache
            // is null.
            if (leaderboardView.Entries[i] == myRecord) {
                entry.UpdateEntryState(LeaderboardEntry.EntryState.Me, i);
                isInLeaderboard = true;
            } else if (leaderboardView.Entries[i].User != null && m_cachedFriends != null && m_cachedFriends.ContainsKey(leaderboardView.Entries[i].User.Id)) {
                entry.UpdateEntryState(LeaderboardEntry.EntryState.Friend, i);
            } else {
                entry.UpdateEntryState(LeaderboardEntry.EntryState.Normal, i);
            }
            
            entry.Setup(m_rankAnchor, m_playerNameAnchor, m_pointsAnchor);
            
            m_leaderboardEntries.Add(entry);
        }
        
        // Momentum is cleared before the reset so a drag left over from the old page does not keep
        // scrolling the new one.
        m_dragPanel.currentMomentum = Vector3.zero;
        Utilities.Reset(m_dragPanel, m_leaderboardGrid, null);
        EnableNavigationalButtons(true);
        
        // When the player's row is not on this page, panelRepos moves the panel instead of keeping
        // the reset position.
        if (!isInLeaderboard) {
            panelRepos();
        }
    }

	private void panelRepos(){
		// Shifts the panel on y, clamps it back inside the content bounds, then scrolls to the
		// clamped position.
		m_dragPanel.MoveAbsolute(new Vector3(0f,1f,0f));
        m_dragPanel.RestrictWithinBounds(true);
        Vector3 pos = m_dragPanel.transform.localPosition;
        Utilities.ScrollTo(m_dragPanel, m_leaderboardGrid, pos, 2f);
	}

    private void ClearCurrentEntries() {
        // Null before the first refresh, so there is nothing to destroy then.
        if (m_leaderboardEntries != null) {
            for (int i = 0; i < m_leaderboardEntries.Count; ++i) {
                Destroy(m_leaderboardEntries[i].gameObject);
            }
            
            m_leaderboardEntries.Clear();
        }
    }
    
    private void UpdateScreenElements() {
        switch (m_leaderboardState) {
        case LeaderboardState.Global:
            m_globalButton.SetActive(false);
            m_friendsButton.SetActive(true);
            
            m_globalTitle.SetActive(true);
            m_friendsTitle.SetActive(false);
            break;
        case LeaderboardState.Friends:
            m_globalButton.SetActive(true);
            m_friendsButton.SetActive(false);
            
            m_globalTitle.SetActive(false);
            m_friendsTitle.SetActive(true);
            break;
        }
    }
    
    private void UpdateVisibility() {
        if (m_leaderboardEntries != null && m_leaderboardEntries.Count > 0) {
            for (int i = 0; i < m_leaderboardEntries.Count; ++i) {
                // Rows outside the panel's clip range are flagged not visible.
                m_leaderboardEntries[i].IsVisible = Utilities.IsWidgetWithinClipRange(m_dragPanel.panel, m_leaderboardEntries[i].CachedTransform);
            }
        }
    }
    
    private void OnLeaderboardDragFinished() {
        // The offset needed to bring the content back inside the panel; a nonzero value means the
        // user dragged past an end.
        Vector3 multipleDragAmount = m_dragPanel.panel.CalculateConstrainOffset(m_dragPanel.bounds.min, m_dragPanel.bounds.max);
        
        // With sensitivity 0.001, an offset of (0, -0.5, 0) has magnitude 0.5, so on page 2 of 5
        // the view loads page 3; (0, 0.5, 0) on page 1 changes nothing.
        if(m_leaderboardState == LeaderboardState.Global && multipleDragAmount.magnitude > m_pagingSensitivity) {
            Debug.Log(multipleDragAmount);
			if (multipleDragAmount.y < 0f) {                
                if (m_currentPage < m_totalPages) {
                    ++m_currentPage;
                    RefreshLeaderboard(LeaderboardRefresh.Page);
                }
            } else if (multipleDragAmount.y > 0f){
                if (m_currentPage > 1) {
                    --m_currentPage;
                    RefreshLeaderboard(LeaderboardRefresh.Page);
                }
            }
        }
        // The grid lays out again after every drag, whether or not the page changed.
        m_leaderboardGrid.repositionNow = true;
        m_leaderboardGrid.Reposition();
    }
    
    private void OnFriendsPressed(GameObject button) {
        // State is set before RefreshLeaderboard because the refresh branches on it and saves it
        // for a retry.
        m_leaderboardState = LeaderboardState.Friends;
        RefreshLeaderboard(LeaderboardRefresh.Me);
        UpdateScreenElements();
        Utilities.RefreshPanels(this.gameObject);
    }

    private void OnGlobalPressed(GameObject button) {
        m_leaderboardState = LeaderboardState.Global;
        RefreshLeaderboard(LeaderboardRefresh.Me);
        UpdateScreenElements();
        Utilities.RefreshPanels(this.gameObject);
    }
    
    private void OnFindMePressed(GameObject button) {
        // Same steps as OnGlobalPressed: back to the global view on the player's own page.
        m_leaderboardState = LeaderboardState.Global;
        RefreshLeaderboard(LeaderboardRefresh.Me);
        UpdateScreenElements();
        Utilities.RefreshPanels(this.gameObject);
    }
    
    private void OnGoToTopPressed(GameObject button) {
        m_leaderboardState = LeaderboardState.Global;
        // Loads page 1 of the global view.
        RefreshLeaderboard(LeaderboardRefresh.Top);
        UpdateScreenElements();
        Utilities.RefreshPanels(this.gameObject);
    }
	
	private void OnRefreshPressed(GameObject button){
		// Restores the view that failed before the saved mode is repeated.
		m_leaderboardState	= m_errorRefreshState;
		
		// As in EnableScreen, friends are fetched first when no list has been cached.
		if (m_cachedFriends == null) {
            RefreshLeaderboardAndFriends(m_errorRefreshMode);
        }
        else {
            RefreshLeaderboard(m_errorRefreshMode);
        }
		
		UpdateScreenElements();
        Utilities.RefreshPanels(this.gameObject);
	}
    
    private void EnableLeaderboardError(bool enable) {
        m_lbRetrieveErrorRoot.SetActive(enable);
    }
    
    private void EnableNavigationalButtons(bool enable) {
        for (int i = 0; i < m_navigationalButtons.Length; ++i) {
            m_navigationalButtons[i].Enabled = enable;
        }
    }
}
