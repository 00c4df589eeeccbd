/// <summary>
/// Analytics event UM_FinishChalModeTutorialBattle, with the values its callers fill in.
/// </summary>
public class UM_FinishChalModeTutorialBattle
{
}
