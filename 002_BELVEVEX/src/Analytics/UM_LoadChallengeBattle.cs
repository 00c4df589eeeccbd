/// <summary>
/// Analytics event UM_LoadChallengeBattle, with the values its callers fill in.
/// </summary>
public class UM_LoadChallengeBattle
{
    public bool IsTunedUp { get; set; }
    public bool IsFirstRound { get; set; }
}
