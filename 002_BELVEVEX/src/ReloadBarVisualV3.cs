using UnityEngine;

/// <summary>
/// The reload bar visuals; the lock bonus sound rises in this many steps.
/// </summary>
public class ReloadBarVisualV3 : MonoBehaviour
{
    public const int POWER_SOUND_STEPS = 10;
}
