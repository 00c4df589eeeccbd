// Stand-in for NGUI's UISlicedSprite (a sprite drawn in nine slices), written from the game's calls.
public class UISlicedSprite : UISprite
{
}
