// Stand-in for NGUI's UIRoot, written from the game's calls: the UI's virtual screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}
