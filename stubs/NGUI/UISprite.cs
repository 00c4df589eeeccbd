// Stand-in for NGUI's UISprite, written from the game's calls: an atlas and the name of a sprite in it.
using UnityEngine;

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
}
