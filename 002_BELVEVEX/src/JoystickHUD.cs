/*
 * Turns screen presses into joystick messages for the battle controller while the on-screen
 * joystick is disabled. Awake hides the joystick object, Start subscribes to the battle state
 * event, and each state change hides the joystick again while DisableJoystick is set. During
 * Combat, Update forwards a left-button press that is not over an NGUI element as
 * JoystickButtonPressed, and any release as JoystickButtonReleased, through SendMessage.
 */
using System;
using Battle;
using UnityEngine;

public class JoystickHUD : MonoBehaviour {
	[SerializeField]
	private BattleHUDConnector m_HUDConnector;
	[SerializeField]
	private GameObject m_joystick;
	[SerializeField]
	private GameObject m_joystickButton;

	private BattleGameAB m_game;

	public static bool DisableJoystick
	{
		get;
		set;
	}

	static JoystickHUD()
	{
		// This static default leaves the joystick disabled for every instance until other code
		// sets the flag to false.
		JoystickHUD.DisableJoystick = true;
	}

	private void Awake()
	{
		if (this.m_joystick != null)
		{
			this.m_joystick.SetActive(false);
		}
	}

	private void Start()
	{
		this.m_game = this.m_HUDConnector.BattleController;
		this.m_game.OnStateChange += new Action<BattleConstants.BattleState>(this.HandleM_stateOnStateChange);
	}

	private void OnDestroy()
	{
		this.m_game.OnStateChange -= new Action<BattleConstants.BattleState>(this.HandleM_stateOnStateChange);
	}

	private void HandleM_stateOnStateChange(BattleConstants.BattleState nextState)
	{
		if (JoystickHUD.DisableJoystick)
		{
			if (this.m_joystick != null)
			{
				this.m_joystick.SetActive(false);
			}
			return;
		}
	}

	private void Update()
	{
		if (JoystickHUD.DisableJoystick && this.m_game.State == BattleConstants.BattleState.Combat)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (!FrontendManager.IsPointOverNGUIElement(Input.mousePosition))
				{
					this.m_HUDConnector.BattleController.SendMessage("JoystickButtonPressed", base.gameObject);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				this.m_HUDConnector.BattleController.SendMessage("JoystickButtonReleased", base.gameObject);
			}
		}
	}
}
