/// <summary>
/// Analytics event UM_StartChalModeTutorialBattle, with the values its callers fill in.
/// </summary>
public class UM_StartChalModeTutorialBattle
{
}
