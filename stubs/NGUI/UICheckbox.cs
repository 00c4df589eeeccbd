// Stand-in for NGUI's UICheckbox, written from the game's calls: a ticked state that a click toggles.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;

    void OnClick()
    {
        if (enabled)
            isChecked = !isChecked;
    }
}
