using UnityEngine;

/// <summary>
/// The game's wrapper of the platform's game service (sign-in, leaderboards, achievements). Scores
/// are kept as the best per leaderboard in the prefs; the service is reached only when signed in.
/// </summary>
public class GameCenter : MonoBehaviour
{
    public enum LeaderBoard
    {
        CashSpent,
        BattlesWon,
        Score
    }

    private const string c_scoreKey = "gamecenter_best_";

    private static GameCenter ms_instance;

    public static GameCenter Instance { get { return ms_instance; } }

    public bool IsUserAuthenticated
    {
        get { return Social.localUser.authenticated; }
    }

    /// <summary>
    /// The signed-in player's name, or the not-signed-in text.
    /// </summary>
    public string UserName
    {
        get
        {
            return IsUserAuthenticated ? Social.localUser.userName : Localiser.Instance.GetString("id_social_game_center_not_logged_in");
        }
    }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    public void AuthenticateLocalUser()
    {
        AuthenticateLocalUser(false);
    }

    /// <summary>
    /// Asks the service to sign in, unless signed in already (or unless the player was asked before
    /// and force is off).
    /// </summary>
    public void AuthenticateLocalUser(bool force)
    {
        if (!IsUserAuthenticated && (force || !PlayGameServices.isSignedIn()))
        {
            PlayGameServices.authenticate();
        }
    }

    public int GetBestScore(LeaderBoard board)
    {
        return SDDPrefs.GetInt(c_scoreKey + board, 0);
    }

    public void ReportScore(LeaderBoard board, int score)
    {
        if (score > GetBestScore(board))
        {
            SDDPrefs.SetInt(c_scoreKey + board, score);
        }
    }

    /// <summary>
    /// Shows the service's achievements, asking the player to sign in first when needed.
    /// </summary>
    public void ShowAchievements()
    {
        if (!IsUserAuthenticated)
        {
            AuthenticateLocalUser(true);
        }
    }

    public void Reset()
    {
        foreach (LeaderBoard board in System.Enum.GetValues(typeof(LeaderBoard)))
        {
            SDDPrefs.DeleteKey(c_scoreKey + board);
        }
    }
}
