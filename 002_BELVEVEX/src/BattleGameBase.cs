/*
 * Holds button flags that a derived battle controller sets from UI callbacks and clears with
 * ClearButtons.
 */
using UnityEngine;

public class BattleGameBase : MonoBehaviour
{
    protected bool ButtonPressed { get; set; }
    protected bool ButtonReleased { get; set; }
    protected bool ButtonDown { get; set; }

    public void ClearButtons()
    {
        ButtonDown = false;
        ButtonPressed = false;
        ButtonReleased = false;
    }
}
