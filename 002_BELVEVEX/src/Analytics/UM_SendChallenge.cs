/// <summary>
/// Analytics event UM_SendChallenge, with the values its callers fill in.
/// </summary>
public class UM_SendChallenge
{
    public int ChallengeID { get; set; }
    public int Score { get; set; }
    public int NumberOfDefeats { get; set; }
    public string TankUsed { get; set; }
    public bool IsTunedUp { get; set; }
    public int TPI { get; set; }
    public int BestTPI { get; set; }
}
