/*
 * Shows or hides its GameObject per battle state from an inspector list, and can force a
 * visibility while the kill camera is enabled. States not in the list leave the object as it is.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Battle;

public class VisibilityScript : MonoBehaviour
{

    [Serializable]
    public class VisState
    {
        public BattleConstants.BattleState m_state;
        public bool m_Visible;
    }
    [SerializeField]
    private List<VisState> m_states;

    [SerializeField]
    private bool m_killCameraOverride;
    [SerializeField]
    private bool m_killCameraVisibility;

    private KillCamera m_killCamera;

    private BattleGameAB m_game;


	void Start ()
	{
        m_game = BattleGameAB.Instance;
		if(m_game != null)
		{
			m_game.OnStateChange += HandleM_battleStateOnStateChange;
        }
        m_killCamera = Camera.main.GetComponent<KillCamera>();
	}

	void HandleM_battleStateOnStateChange (BattleConstants.BattleState nextState)
	{
        // Only the first entry for a state counts.
        VisState activeState = m_states.Find(s => s.m_state == nextState);
        if (activeState != null)
        {
            if (gameObject.activeSelf != activeState.m_Visible)
            {
                gameObject.SetActive(activeState.m_Visible);
            }
        }
	}

    void Update()
    {
        // Update stops running once the object is inactive, so a hidden object comes back only
        // through a later state change.
        if (m_killCamera != null && m_killCamera.enabled && m_killCameraOverride && m_killCameraVisibility != gameObject.activeSelf)
        {
            gameObject.SetActive(m_killCameraVisibility);
        }
    }
}
