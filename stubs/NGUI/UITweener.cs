// Stand-in for NGUI's UITweener, written from the game's calls: a tween that Reset rewinds to its start.
using UnityEngine;

public class UITweener : MonoBehaviour
{
    protected float m_factor;

    public void Reset()
    {
        m_factor = 0f;
    }
}
