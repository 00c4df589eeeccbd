// Stand-in for NGUI's UIPanel, written from the game's calls: the clip window (centre x, y and size z, w in
// the panel's local space; a size of 0 means the screen) and the offset that brings content back into it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;

    public void Refresh()
    {
    }

    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        float width = clipRange.z > 0f ? clipRange.z : Screen.width;
        float height = clipRange.w > 0f ? clipRange.w : Screen.height;
        return new Vector3(Constrain(min.x, max.x, clipRange.x - width * 0.5f, clipRange.x + width * 0.5f),
            Constrain(min.y, max.y, clipRange.y - height * 0.5f, clipRange.y + height * 0.5f), 0f);
    }

    // Content larger than the window must cover it; smaller content must stay inside it.
    static float Constrain(float min, float max, float clipMin, float clipMax)
    {
        bool larger = max - min > clipMax - clipMin;
        if (larger ? min > clipMin : min < clipMin)
            return clipMin - min;
        if (larger ? max < clipMax : max > clipMax)
            return clipMax - max;
        return 0f;
    }
}
