// Stand-in for Tapjoy's TapjoyViewType, written from the game's calls: the kind of view Tapjoy closed.
namespace Ext.Tapjoy
{
    public enum TapjoyViewType
    {
        FULLSCREEN_AD,
        OFFERWALL
    }
}
