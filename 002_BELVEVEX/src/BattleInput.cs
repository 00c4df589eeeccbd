/*
 * Turns left mouse button presses and releases into per-frame flags and into OnTouchDown and
 * OnTouchUp events, which the battle controller uses for the lock bar.
 */
using System;
using UnityEngine;

public class BattleInput : MonoBehaviour
{
    [SerializeField] private BattleGameAB m_game;
    [SerializeField] private GlobalHUD m_hud;

    public Action<Vector3> OnTouchDown;
    public Action<Vector3> OnTouchUp;

    public bool TouchDown { get; private set; }
    public bool TouchDownThisFrame { get; private set; }
    public bool TouchUpThisFrame { get; private set; }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press over an NGUI element, or while the pause menu is showing, is ignored: no
            // event fires and TouchDown is set to false.
            TouchDownThisFrame = !FrontendManager.IsPointOverNGUIElement(Input.mousePosition) && !m_hud.IsPauseMenuShowing;
            TouchDown = TouchDownThisFrame;
            if (TouchDownThisFrame && OnTouchDown != null)
            {
                OnTouchDown(Input.mousePosition);
            }
        }
        else
        {
            TouchDownThisFrame = false;
        }

        // Releases aren't filtered, so OnTouchUp fires even when the matching press was ignored.
        if (Input.GetMouseButtonUp(0))
        {
            TouchDown = false;
            TouchUpThisFrame = true;
            if (OnTouchUp != null)
            {
                OnTouchUp(Input.mousePosition);
            }
        }
        else
        {
            TouchUpThisFrame = false;
        }
    }
}
