// Stand-in for NGUI's UITexture, written from the game's calls: a widget showing one texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
