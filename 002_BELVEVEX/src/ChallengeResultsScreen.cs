/*
 * Fills the challenge results screen from the shared ChallengeResultsScreenParams instance each
 * time the screen is enabled. EnableScreen sets up the local side first and then branches on the
 * result state. The tutorial branch shows scripted enemy data and pays out at once. The
 * in-progress branch shows placeholders for the opponent. The complete branch shows both sides,
 * chooses the winner badges, and marks the result read on the server before paying cash. Known and
 * unknown element groups are switched in opposite pairs, and helper methods fill the labels of
 * whichever group is shown.
 */
using System;
using MobileGameServices.DtoModels;
using Elvevik.MGS.MGSClient;
using UnityEngine;

public class ChallengeResultsScreen : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{   
    /// <summary>
    /// Label set for one participant's battle statistics; every label in ScoreLabels receives the
    /// same score text.
    /// </summary>
    [Serializable]
    public class ChallengeStats
    {
        public UILabel PerfectShots;
        public UILabel MissedShots;
        public UILabel DamagePerSecond;
        public UILabel SingleShotDamage;
        public UILabel TotalBattleTime;
        public UILabel[] ScoreLabels;
    }
    
    /// <summary>
    /// TankTierRoots holds one object per tier index; when tank data is known, only the one at the
    /// tank's zero-based tier stays active.
    /// </summary>
    [Serializable]
    public class ParticipantInfo
    {
        public UILabel Username;
        public UILabelLocalised TankName;
        public UILabel TankTPI;
        public UILabel TankTier;
        public GameObject[] TankTierRoots;
        public UISprite TankImage;
        public UITexture FacebookImage;
    }
    
    /// <summary>
    /// Shown when a participant's metadata is missing and hidden when it exists; each Unknown array
    /// is always set to the opposite of the Known array that follows it.
    /// </summary>
    [SerializeField]
    private GameObject[] m_localUnknownElements;
    
    [SerializeField]
    private GameObject[] m_localKnownElements;
    
    [SerializeField]
    private GameObject[] m_enemyUnknownElements;
    
    [SerializeField]
    private GameObject[] m_enemyKnownElements;
    
    [SerializeField]
    private ParticipantInfo m_localParticipantInfo;
    
    [SerializeField]
    private ParticipantInfo m_remoteParticipantInfo;
    
    [SerializeField]
    private ChallengeStats m_localChallengeStats;
    
    [SerializeField]
    private ChallengeStats m_remoteChallengeStats;
    
    /// <summary>
    /// The WonBadge pair marks the winner while a result is unread or in the tutorial; the Claimed
    /// pair replaces it once the result has been acknowledged.
    /// </summary>
    [SerializeField]
    private GameObject m_localPlayerWonBadge;
    
    [SerializeField]
    private GameObject m_remotePlayerWonBadge;
    
    [SerializeField]
    private GameObject m_localPlayerWonBadgeClaimed;
    
    [SerializeField]
    private GameObject m_remotePlayerWonBadgeClaimed;
        
    /// <summary>
    /// The contents and the collider are toggled together when FrontendManager has history, so the
    /// Next button can only be seen and pressed when there is no history.
    /// </summary>
    [SerializeField]
    private GameObject m_nextButtonContents;
    
    [SerializeField]
    private Collider m_nextButtonCollider;
    
    [SerializeField]
    private MultiplayerChallengeSelector m_challengeSelector;
    
    [SerializeField]
    private ChallengeTutorialData m_tutorialData;
    
    JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb { get { return m_screenCrumb; } }
    
    [SerializeField]
    private UILabel[] m_localPlayerRewardLabels;
    
    [SerializeField]
    private UILabelLocalised m_leaderboardPtsRewardLabel;
    
    
    /// <summary>
    /// Text IDs rather than display text; one of them becomes the TextID of the leaderboard points
    /// label, and Format then fills in the points value.
    /// </summary>
    [SerializeField]
    private string m_leaderboardPtsGained;
    
    
    [SerializeField]
    private string m_leaderboardPtsLost;
    
    [SerializeField]
    private JourneyBreadcrumb m_screenCrumb;
    
    /// <summary>
    /// All data comes from ChallengeResultsScreenParams.Instance; the parameters argument is not
    /// read.
    /// </summary>
    public void EnableScreen(IScreenSetupParams parameters)
    {
        gameObject.SetActive(true);
        
        // The Instance getter creates the object on first access, so this check passes; a fresh
        // instance has State InProgress (the enum's first member) and null players.
        if(ChallengeResultsScreenParams.Instance != null)
        {
            ChallengeResultsScreenParams resultsParams = ChallengeResultsScreenParams.Instance;
            
            if(AnalyticsManager.Instance != null && resultsParams != null && resultsParams.State == ChallengeResultsScreenParams.ResultState.Tutorial)
            {
                AnalyticsManager.Instance.LogEvent(new UM_FinishChalModeTutorialBattle());
            }

            m_localParticipantInfo.Username.text = resultsParams.LocalPlayer.DisplayName;
            
            // The local avatar is loaded in every state; the remote avatar is loaded inside each
            // non-tutorial branch, while the tutorial uses a fixed texture.
            m_challengeSelector.LoadFacebookImageOrDefault(resultsParams.LocalPlayer.FacebookID, resultsParams.LocalPlayer.AvatarURL, m_localParticipantInfo.FacebookImage);
            
            // Null local metadata means there are no stats for the local player, so placeholders
            // replace the tank and battle figures.
            if(resultsParams.LocalMetaData == null)
            {
                EnableElements(m_localUnknownElements, true);
                EnableElements(m_localKnownElements, false);
                SetDefaultLocalPlayerInfo();
            }
            else
            {
                EnableElements(m_localUnknownElements, false);
                EnableElements(m_localKnownElements, true);
                SetLocalPlayerInfo(resultsParams);
            }
            
            bool hasHistory = FrontendManager.Instance.HasHistory;
            
            m_nextButtonCollider.enabled = !hasHistory;
            m_nextButtonContents.SetActive(!hasHistory);
                 
            switch(resultsParams.State)
            {
            case ChallengeResultsScreenParams.ResultState.Tutorial:
                
                EnableElements(m_enemyUnknownElements, false);
                EnableElements(m_enemyKnownElements, true);
                
                // The tutorial opponent comes entirely from the ChallengeTutorialData asset;
                // unlike SetRemotePlayerInfo, this branch does not switch TankTierRoots.
                m_remoteParticipantInfo.Username.text = m_tutorialData.EnemyPlayerName;

                m_remoteParticipantInfo.TankName.TextID = m_tutorialData.EnemyPlayerTank.MetaData.TankName;
                
                m_remoteParticipantInfo.TankTPI.text = TankManager.Instance.GetTankTPI(m_tutorialData.EnemyPlayerTank, false).ToString();
                
                // Tier is zero-based, so tier 0 displays as C1 and tier 2 as C3.
                m_remoteParticipantInfo.TankTier.text = string.Format("C{0}", m_tutorialData.EnemyPlayerTank.Tier + 1);
                
                m_remoteParticipantInfo.TankImage.spriteName = m_tutorialData.EnemyPlayerTank.MetaData.AtlasImageName;
                
                m_remoteParticipantInfo.TankImage.MakePixelPerfect();
                
                m_remoteParticipantInfo.FacebookImage.mainTexture = m_tutorialData.EnemyPlayerImage;
                
                m_remoteChallengeStats.PerfectShots.text = m_tutorialData.EnemyPerfects.ToString();
                
                m_remoteChallengeStats.MissedShots.text = m_tutorialData.EnemyMisses.ToString();
                
                m_remoteChallengeStats.DamagePerSecond.text = m_tutorialData.EnemyDPS.ToString();
                
                m_remoteChallengeStats.SingleShotDamage.text = m_tutorialData.EnemySingleShotDamage.ToString();
                
                // Example: 83.5 seconds gives Minutes 1, Seconds 23 and Milliseconds 500, shown as
                // 01:23:500. The "00" format only pads to at least two digits, and Minutes
                // excludes whole hours.
                TimeSpan totalBattleTime = TimeSpan.FromSeconds(m_tutorialData.TimeTakenInSeconds);
                
                m_remoteChallengeStats.TotalBattleTime.text = string.Format("{0}:{1}:{2}", totalBattleTime.Minutes.ToString("00"), totalBattleTime.Seconds.ToString("00"), totalBattleTime.Milliseconds.ToString("00"));

                for(int j = 0; j < m_remoteChallengeStats.ScoreLabels.Length; j++)
                {
                    m_remoteChallengeStats.ScoreLabels[j].text = m_tutorialData.ChallengeScore.ToString();
                }       
                // The tutorial always shows points gained, formatted with the tutorial's fixed
                // reward.
                m_leaderboardPtsRewardLabel.TextID = m_leaderboardPtsGained;
                               
                m_leaderboardPtsRewardLabel.Format(new object[]{ m_tutorialData.ChallengePointsRewarded});
                
                // Runs when GetMyScore returns. It adds the tutorial reward to the player's
                // current ranked score and submits the total, or submits the reward alone when
                // there is no entry yet. Example: an entry of 120 with a reward of 30 submits 150.
                // A failed fetch submits nothing, and the submit outcome is only logged.
                MGSRequestCallback<LeaderboardRecord> leaderboardCallback  = delegate(LeaderboardRecord record, bool success, MGSStatusCode code)
                {
                    if(success)
                    {
                        int result = 0;
                        
                        if(record.Entry != null)
                        {
                            result = record.Entry.Value + m_tutorialData.ChallengePointsRewarded;
                        }
                        else
                        {
                            result = m_tutorialData.ChallengePointsRewarded;
                        }
                        MGS.Instance.Leaderboards.SubmitToLeaderboard(m_challengeSelector.RankedLeaderboardGUID, result, delegate(bool submitSuccess) 
                        {
                            Debug.Log("LB Submission Successful? "+submitSuccess);
                        });                     
                    }
                };
                MGS.Instance.Leaderboards.GetMyScore(m_challengeSelector.RankedLeaderboardGUID, leaderboardCallback);
                    
                // In the tutorial the local player is always shown as the winner, with no claimed
                // badge.
                m_localPlayerWonBadge.SetActive(true);
                
                m_remotePlayerWonBadge.SetActive(false);
                
                m_localPlayerWonBadgeClaimed.SetActive(false);
                
                m_remotePlayerWonBadgeClaimed.SetActive(false);
                
                int tutorialReward = 0;
                
                int leaderboardPts = 0;
                
                // Looks up the reward for the local tank's TPI; LocalMetaData must be non-null in
                // the tutorial state.
                PersistentGameObject.Instance.ChallengeRewards.GetRewardsForTPI(resultsParams.LocalMetaData.ChallengerTankTPI, out leaderboardPts, out tutorialReward);
                
                for(int j = 0; j < m_localPlayerRewardLabels.Length; j++)
                {
                    m_localPlayerRewardLabels[j].text =  tutorialReward.ToString();
                }
                // Cash is added directly and the toolbar is refreshed right away, with no server
                // confirmation step as in the Complete branch.
                PersistentGameData.Instance.AddCash(tutorialReward, true);
                ToolBar.Instance.UpdateCashAndGoldLabels();                
                
                break;
            // The opponent has not played yet, so only the remote name and avatar are known; the
            // stats show placeholders and no badge is shown.
            case ChallengeResultsScreenParams.ResultState.InProgress:
                
                EnableElements(m_enemyUnknownElements, true);
                EnableElements(m_enemyKnownElements, false);
                
                m_localPlayerWonBadge.SetActive(false);
                
                m_remotePlayerWonBadge.SetActive(false);
                
                m_localPlayerWonBadgeClaimed.SetActive(false);
                
                m_remotePlayerWonBadgeClaimed.SetActive(false);
                                                
                m_challengeSelector.LoadFacebookImageOrDefault(resultsParams.RemotePlayer.FacebookID, resultsParams.RemotePlayer.AvatarURL, m_remoteParticipantInfo.FacebookImage);
                
                m_remoteParticipantInfo.Username.text = resultsParams.RemotePlayer.DisplayName;

                SetDefaultRemotePlayerInfo();

                break;
            case ChallengeResultsScreenParams.ResultState.Complete:

                m_challengeSelector.LoadFacebookImageOrDefault(resultsParams.RemotePlayer.FacebookID, resultsParams.RemotePlayer.AvatarURL, m_remoteParticipantInfo.FacebookImage);
                
                m_remoteParticipantInfo.Username.text = resultsParams.RemotePlayer.DisplayName;

                // Remote metadata can be missing even for a completed challenge; placeholders are
                // shown in that case.
                if(resultsParams.RemoteMetaData == null)
                {
                    EnableElements(m_enemyUnknownElements, true);
                    EnableElements(m_enemyKnownElements, false);
                    SetDefaultRemotePlayerInfo();
                }
                else
                {
                    EnableElements(m_enemyUnknownElements, false);
                    EnableElements(m_enemyKnownElements, true);
                    SetRemotePlayerInfo(resultsParams);
                }
                
                // Only Win counts as a local win, apart from the refusal case below.
                bool localWon = resultsParams.Result == ChallengeResultDTO.ChallengeResult.Win;
                
                // For Forfit, the result depends only on local metadata: localWon is true when
                // local stats exist and false when they don't.
                if(resultsParams.Result == ChallengeResultDTO.ChallengeResult.Forfit)
                {
                    localWon = resultsParams.LocalMetaData == null ? false : true;
                }
                
                Debug.Log(resultsParams.Result);
                
                // Finished means the result is still unread. The badge tweeners are restarted so
                // the animation plays from the start, and only the unclaimed badges are shown. In
                // any other participant state besides ResultsAcknowledged, the badges are not
                // changed here.
                if(resultsParams.RelatedChallenge.CurrentState == ChallengeDTO.ParticipantState.Finished)
                {
                    ResetTweeners(m_localPlayerWonBadge);
        
                    ResetTweeners(m_remotePlayerWonBadge);
                    
                    m_localPlayerWonBadge.SetActive(localWon == true);
                    
                    m_remotePlayerWonBadge.SetActive(!localWon);
                    
                    m_localPlayerWonBadgeClaimed.SetActive(false);
                    
                    m_remotePlayerWonBadgeClaimed.SetActive(false);
                }
                else if(resultsParams.RelatedChallenge.CurrentState == ChallengeDTO.ParticipantState.ResultsAcknowledged)
                {
                    m_localPlayerWonBadge.SetActive(false);
                    
                    m_remotePlayerWonBadge.SetActive(false);

                    m_localPlayerWonBadgeClaimed.SetActive(localWon == true);
                    
                    m_remotePlayerWonBadgeClaimed.SetActive(!localWon);
                }
                
                // Both values stay 0 when LocalMetaData is null, so a win in that case shows and
                // pays 0.
                int tankTPI = 0;
                int rewardForChallenge = 0;
                
                if(resultsParams.LocalMetaData != null)
                {
                    PersistentGameObject.Instance.ChallengeRewards.GetRewardsForTPI(resultsParams.LocalMetaData.ChallengerTankTPI, out tankTPI, out rewardForChallenge);
                }
                
                // Reward labels are written only on a local win; on a loss they keep whatever text
                // they had before.
                if(localWon == true)
                {
                    for(int j = 0; j < m_localPlayerRewardLabels.Length; j++)
                    {
                        m_localPlayerRewardLabels[j].text =  rewardForChallenge.ToString();
                    }
                }
                // Cash is granted only after the server confirms the result was marked read. This
                // stops the reward from being paid twice when the screen is reopened in the
                // ResultsAcknowledged state.
                if(resultsParams.RelatedChallenge.CurrentState == ChallengeDTO.ParticipantState.Finished)
                {
                    Action<IMGSResult<ChallengeDTO>> challengeResult = delegate(IMGSResult<ChallengeDTO> result) 
                    {
                        if(result.Status == MGSResultStatus.Success)
                        {
                            if(localWon == true)
                            {
                                PersistentGameData.Instance.AddCash(rewardForChallenge, true);
                                ToolBar.Instance.UpdateCashAndGoldLabels();
                            }

                        }
                    };
                    
                    MGS.Instance.Challenges.MarkChallengeResultRead(resultsParams.RelatedChallenge.Id, challengeResult );
                }
                
                // List.Find returns the first participant whose UserId matches the signed-in user,
                // or null when none matches; the next line needs a match with a RankChange.
                ChallengeParticipantDTO localParticipant = resultsParams.RelatedChallenge.Participants.Find(delegate(ChallengeParticipantDTO p) {return p.UserId == MGS.Instance.User.Id;});
                
                // Delta is rounded to a whole number of points and its sign picks the text. For
                // example, -12.6 rounds to -13, which selects the lost text and displays 13. Zero
                // counts as gained.
                int pointsDelta = Mathf.RoundToInt((float)localParticipant.RankChange.Delta);
                if (pointsDelta < 0)
                {
                    m_leaderboardPtsRewardLabel.TextID = m_leaderboardPtsLost;
                }
                else
                {
                    m_leaderboardPtsRewardLabel.TextID = m_leaderboardPtsGained;
                }
                m_leaderboardPtsRewardLabel.Format(new object[]{Mathf.Abs(pointsDelta)});
                // These profile counters increase only while the result is still unread, so a
                // re-view of a read result does not count it again.
                if(resultsParams.RelatedChallenge.CurrentState == ChallengeDTO.ParticipantState.Finished)
                {
                    PlayerProfile.Instance.NumChallengesPlayed++;
                    if (localWon == true)
                    {
                        PlayerProfile.Instance.NumChallengesWon++;
                    }
                    else
                    {
                        PlayerProfile.Instance.NumChallengesLost++;
                    }
                }
                break;
            }
        }
    }

    public void DisableScreen()
    {
        gameObject.SetActive(false);
    }
    
    public void EnterScreen()
    {
        // Entering the screen turns the beginner deal bar off; ExitScreen does not turn it back
        // on.
        ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Off;
    }
    
    public void ExitScreen()
    {
    } 
    
    public void PlayEnterAnimation()
    {
        
    }
    
    public void PlayExitAnimation()
    {
        
    }
    
    /// <summary>
    /// Sets every object in the array to the same active state; the array must be non-null, and an
    /// empty array does nothing.
    /// </summary>
    private void EnableElements(GameObject[] elements, bool enabled)
    {
        for(int i = 0; i < elements.Length; ++ i)
        {
            elements[i].SetActive(enabled);
        }
    }
    
    private void OnNextPressed(GameObject button)
    {       
        // The history is set to MainMenu then Garage before the switch to ChallengeMode.
        FrontendManager.Instance.SetHistory(new string[]{ "MainMenu", "Garage" });
        
        FrontendManager.Instance.Goto("ChallengeMode");
    }
    
    private void OnSharePressed(GameObject button)
    {
    }
    
    /// <summary>
    /// Placeholder state for the local side: the unknown tank-name text ID, and a dash in every
    /// stat and score label. The tank image, TPI, tier text and tier roots are not changed here.
    /// </summary>
    private void SetDefaultLocalPlayerInfo()
    {
        m_localParticipantInfo.TankName.TextID = "id_cm_unknown";

        m_localChallengeStats.PerfectShots.text = "-";
        
        m_localChallengeStats.MissedShots.text = "-";
        
        m_localChallengeStats.DamagePerSecond.text = "-";
        
        m_localChallengeStats.SingleShotDamage.text = "-";
        
        m_localChallengeStats.TotalBattleTime.text = "-";
        
        for(int j = 0; j < m_localChallengeStats.ScoreLabels.Length; j++)
        {
            m_localChallengeStats.ScoreLabels[j].text = "-";
        }
    }

    /// <summary>
    /// Copies the local metadata into the labels; LocalMetaData and its ChallengerTank must be
    /// non-null. The score comes from LocalPlayerScore, not from the metadata.
    /// </summary>
    private void SetLocalPlayerInfo(ChallengeResultsScreenParams resultsParams)
    {
        MultiplayerChallengeSelector.ChallengeMetaData metaData = resultsParams.LocalMetaData;

        m_localParticipantInfo.TankName.TextID = metaData.ChallengerTank.MetaData.TankName;
        
        m_localParticipantInfo.TankImage.spriteName = metaData.ChallengerTank.MetaData.AtlasImageName;
        
        m_localParticipantInfo.TankImage.MakePixelPerfect();
        
        m_localParticipantInfo.TankTPI.text = metaData.ChallengerTankTPI.ToString();
        
        m_localParticipantInfo.TankTier.text = string.Format("C{0}", metaData.ChallengerTank.Tier + 1);
        
        // Only the root whose index equals the zero-based tier stays active; a tier past the end
        // of the array leaves every root inactive.
        for(int i = 0; i < m_localParticipantInfo.TankTierRoots.Length; i++)
        {
            m_localParticipantInfo.TankTierRoots[i].SetActive( i == metaData.ChallengerTank.Tier);
        }
        
        m_localChallengeStats.PerfectShots.text = metaData.PerfectShots.ToString();
        
        m_localChallengeStats.MissedShots.text = metaData.MissedShots.ToString();
        
        m_localChallengeStats.DamagePerSecond.text = metaData.DPS.ToString();
        
        m_localChallengeStats.SingleShotDamage.text = metaData.SingleShotDamage.ToString();

        // BattleTime is multiplied by 1000 and read as milliseconds, so it is treated as seconds;
        // for example, 75.25 becomes 01:15:250.
        TimeSpan totalBattleTime = TimeSpan.FromMilliseconds(metaData.BattleTime * 1000);
        m_localChallengeStats.TotalBattleTime.text = string.Format("{0}:{1}:{2}", totalBattleTime.Minutes.ToString("00"), totalBattleTime.Seconds.ToString("00"), totalBattleTime.Milliseconds.ToString("00"));
        
        for(int j = 0; j < m_localChallengeStats.ScoreLabels.Length; j++)
        {
            m_localChallengeStats.ScoreLabels[j].text = resultsParams.LocalPlayerScore.ToString();
        }
    }
    
    /// <summary>
    /// Remote counterpart of SetDefaultLocalPlayerInfo, used in the in-progress state and for
    /// completed challenges that have no remote metadata.
    /// </summary>
    private void SetDefaultRemotePlayerInfo()
    {
        m_remoteParticipantInfo.TankName.TextID = "id_cm_unknown";

        m_remoteChallengeStats.PerfectShots.text = "-";
        
        m_remoteChallengeStats.MissedShots.text = "-";
        
        m_remoteChallengeStats.DamagePerSecond.text = "-";
        
        m_remoteChallengeStats.SingleShotDamage.text = "-";
        
        m_remoteChallengeStats.TotalBattleTime.text = "-";
        
        for(int j = 0; j < m_remoteChallengeStats.ScoreLabels.Length; j++)
        {
            m_remoteChallengeStats.ScoreLabels[j].text = "-";
        }
    }
    
    /// <summary>
    /// Same layout as SetLocalPlayerInfo, but it reads RemoteMetaData and RemotePlayerScore;
    /// EnableScreen calls it only when RemoteMetaData is non-null.
    /// </summary>
    private void SetRemotePlayerInfo(ChallengeResultsScreenParams resultsParams)
    {
        MultiplayerChallengeSelector.ChallengeMetaData metaData = resultsParams.RemoteMetaData;

        m_remoteParticipantInfo.TankName.TextID = metaData.ChallengerTank.MetaData.TankName;
        
        m_remoteParticipantInfo.TankImage.spriteName = metaData.ChallengerTank.MetaData.AtlasImageName;
        
        m_remoteParticipantInfo.TankImage.MakePixelPerfect();
        
        m_remoteParticipantInfo.TankTPI.text = metaData.ChallengerTankTPI.ToString();
        
        m_remoteParticipantInfo.TankTier.text = string.Format("C{0}", metaData.ChallengerTank.Tier + 1);
        
        for(int i = 0; i < m_remoteParticipantInfo.TankTierRoots.Length; i++)
        {
            m_remoteParticipantInfo.TankTierRoots[i].SetActive( i == metaData.ChallengerTank.Tier);
        }
        
        m_remoteChallengeStats.PerfectShots.text = resultsParams.RemoteMetaData.PerfectShots.ToString();
        
        m_remoteChallengeStats.MissedShots.text = resultsParams.RemoteMetaData.MissedShots.ToString();
        
        m_remoteChallengeStats.DamagePerSecond.text = resultsParams.RemoteMetaData.DPS.ToString();
        
        m_remoteChallengeStats.SingleShotDamage.text = resultsParams.RemoteMetaData.SingleShotDamage.ToString();
        
        TimeSpan totalBattleTime = TimeSpan.FromMilliseconds(resultsParams.RemoteMetaData.BattleTime * 1000);
        
        m_remoteChallengeStats.TotalBattleTime.text = string.Format("{0}:{1}:{2}", totalBattleTime.Minutes.ToString("00"), totalBattleTime.Seconds.ToString("00"), totalBattleTime.Milliseconds.ToString("00"));

        for(int j = 0; j < m_remoteChallengeStats.ScoreLabels.Length; j++)
        {
            m_remoteChallengeStats.ScoreLabels[j].text = resultsParams.RemotePlayerScore.ToString();
        }       
    }
    
    /// <summary>
    /// Rewinds each UITweener found under the object and enables it, so the badge animation plays
    /// again when the badge is shown.
    /// </summary>
    private void ResetTweeners(GameObject go)
    {
        UITweener[] tweeners = go.GetComponentsInChildren<UITweener>();
        
        for(int i = 0; i < tweeners.Length; ++i)
        {
            tweeners[i].Reset();
            
            tweeners[i].enabled = true;
        }
    }
}
