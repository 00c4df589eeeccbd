// Stand-in for Unity's iPhoneGeneration (UnityEngine), written from the game's use of it.
namespace UnityEngine
{
    public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPodTouch4Gen }
}
