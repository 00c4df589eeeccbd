/*
 * Reload bar that uses BattleReloadBar's behaviour unchanged.
 */
using UnityEngine;

public class IM2_Reload : BattleReloadBar 
{    
}
