/*
 * Keeps one shared component that fetches the player's challenges, caches the list, counts it by
 * participant state and reports the outcome to listeners. GetChallenges lets only one request run
 * at a time. Its callback stores the list and updates counts and saved totals on success, then
 * invokes OnChallengesReceived with the cached list and a success flag. Awake keeps the first
 * instance and destroys later ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MobileGameServices.DtoModels;
using Elvevik.MGS.MGSClient;

public class ChallengeRefresher : MonoBehaviour {
    
    private static ChallengeRefresher ms_instance   = null;
    
    /// <summary>
    /// Called on both outcomes; on failure it receives the previously cached list, which starts
    /// empty.
    /// </summary>
    public Action<List<ChallengeDTO>, bool> OnChallengesReceived;
    
    private List<ChallengeDTO> m_cachedChallenges   = null;
    
    /// <summary>
    /// Blocks overlapping requests; cleared when the callback runs, whatever the status.
    /// </summary>
    private bool m_challengesRequested              = false;
    
    
    // Properties
    
    public int NumChallenges            { get { return m_cachedChallenges.Count; } }
    public int NumPendingChallenges     { get; private set; }
    public int NumIncomingChallenges    { get; private set; }
    public int NumFinishedChallenges    { get; private set; }
    public int TotalNumChallenges       { get; private set; }
    
    
    public static ChallengeRefresher Instance { get { return ms_instance; } }
    
    
    // Public methods
    public void GetChallenges() {
        if (!m_challengesRequested) {
            m_challengesRequested = true;
            
            MGS.Instance.Challenges.GetChalenges((IMGSResult<List<ChallengeDTO>> result) => {
                if (result.Status == MGSResultStatus.Success) {
                    m_cachedChallenges = result.Value;
                    
                    UpdateCounts();
                
                    if (OnChallengesReceived != null) {
                        OnChallengesReceived(m_cachedChallenges, true);
                    }
                } else {
                    if (OnChallengesReceived != null) {
                        OnChallengesReceived(m_cachedChallenges, false);
                    }
                }
                
                m_challengesRequested = false;
            });
        }
    }
    
    
    // Private methods
    private void Awake() {
        // The first instance wins; any later one destroys its own game object.
        if (ms_instance == null) {
            ms_instance = this;
        } else {
            Destroy(gameObject);
        }
        
        // Starts empty so NumChallenges and the failure callback have a list before any fetch.
        m_cachedChallenges = new List<ChallengeDTO>();
    }
    
    private void UpdateCounts() {
        NumPendingChallenges    = 0;
        NumIncomingChallenges   = 0;
        NumFinishedChallenges   = 0;
        TotalNumChallenges      = m_cachedChallenges.Count;
        
        for (int i = 0; i < m_cachedChallenges.Count; ++i) {
            switch (m_cachedChallenges[i].CurrentState) {
            case ChallengeDTO.ParticipantState.WaitingForTurn:
                NumIncomingChallenges++;
                break;
            case ChallengeDTO.ParticipantState.WaitingForOponents:
                NumPendingChallenges++;
                break;
            case ChallengeDTO.ParticipantState.Finished:
                NumFinishedChallenges++;
                break;
            }
        }
        
        // A notification is due when the total, incoming or finished count rose since the last
        // save, not when one fell; saved 4 total and 1 incoming against new 4 and 2 gives true.
        bool hasNewChallenges               = PersistentGameData.Instance.TotalNumChallenges    < TotalNumChallenges    ||
                                              PersistentGameData.Instance.NumIncomingChallenges < NumIncomingChallenges ||
                                              PersistentGameData.Instance.NumFinishedChallenges < NumFinishedChallenges;
        
        // The flag is only set here, never cleared, so an unseen notification survives later
        // fetches with nothing new.
        if (!PersistentGameData.Instance.HasChallengeNotifications) {
            PersistentGameData.Instance.HasChallengeNotifications = hasNewChallenges;
        }
        
        // The saved counts become the baseline for the next comparison; the pending count is not
        // saved.
        PersistentGameData.Instance.TotalNumChallenges      = TotalNumChallenges;
        PersistentGameData.Instance.NumIncomingChallenges   = NumIncomingChallenges;
        PersistentGameData.Instance.NumFinishedChallenges   = NumFinishedChallenges;
    }
}
