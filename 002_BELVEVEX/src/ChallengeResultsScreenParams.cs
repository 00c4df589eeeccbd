using MobileGameServices.DtoModels;

public class ChallengeResultsScreenParams
{
    public enum ResultState
    {
        /// <summary>
        /// Opponent data is not used in this state; only RemotePlayer is read.
        /// </summary>
        InProgress, //This state is used when we want to temporarily to show a view while we are
        // still waiting for the other participant to play
        Complete, //This means both participants have played and we want to show the data of our game
        /// <summary>
        /// Tutorial results take the enemy data from ChallengeTutorialData rather than from
        /// RemotePlayer or RemoteMetaData.
        /// </summary>
        Tutorial
    }
    
    /// <summary>
    /// Shared, lazily created holder for passing results to the screen. Values persist between uses
    /// until they are overwritten.
    /// </summary>
    private static ChallengeResultsScreenParams ms_instance;
    
    public static ChallengeResultsScreenParams Instance
    { 
        get 
        {
            if(ms_instance == null)
            {
                ms_instance = new ChallengeResultsScreenParams();
            }
            return ms_instance; 
        }
    }
    
    private ChallengeResultsScreenParams()
    {
        // private constructor to prevent external creation
    }
    
    public ResultState State{ get; set;}
    
    public LimitedUserDTO LocalPlayer { get; set; }
    
    public LimitedUserDTO RemotePlayer { get; set; }

    public long LocalPlayerScore { get; set; }

    public long RemotePlayerScore { get; set; }
    
    public MultiplayerChallengeSelector.ChallengeMetaData LocalMetaData { get; set; }
    
    public MultiplayerChallengeSelector.ChallengeMetaData RemoteMetaData { get; set; }
    
    public ChallengeResultDTO.ChallengeResult Result { get; set; }
    
    public ChallengeDTO RelatedChallenge { get; set; }
}
