// Stand-in for NGUI's UIDragPanelContents, written from the game's calls: names the panel its object drags.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;
}
