/*
 * Exposes inspector-assigned references to the battle controller, view, desired aim target and
 * input component through read-only properties, so HUD code can reach them all from one component.
 */
using UnityEngine;

public class BattleHUDConnector : MonoBehaviour
{
    [SerializeField] private BattleGameAB m_battleController;
    [SerializeField] private BattleView m_battleView;
    [SerializeField] private IM2_DesiredAimTarget m_aimTarget;
    [SerializeField] private BattleInput m_input;

    public BattleGameAB BattleController
    {
        get { return m_battleController; }
    }

    public BattleView BattleView
    {
        get { return m_battleView; }
    }

    public IM2_DesiredAimTarget AimTarget
    {
        get { return m_aimTarget; }
    }

    public BattleInput Input
    {
        get { return m_input; }
    }
}
