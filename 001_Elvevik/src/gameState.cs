/// <summary>
/// Where the game is, for the back key.
/// </summary>
public enum gameState
{
    NONE,
    Frontend,
    BATTLE_INTRO,
    Battle,
    BattleStageScene,
    GameState_PAUSE
}
