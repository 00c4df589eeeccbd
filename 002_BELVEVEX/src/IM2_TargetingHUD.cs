/*
 * Targeting HUD that uses TargetingHUD's behaviour unchanged.
 */
using UnityEngine;

public class IM2_TargetingHUD : TargetingHUD 
{    
}
