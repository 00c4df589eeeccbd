/*
 * Each LateUpdate, positions the countdown, turret target and aim target in NGUI space. It also
 * switches the turret target and reticule graphics based on aim state and battle state.
 * CountDownTransform is assigned by c7_aimingUI.Start and must be set before the first LateUpdate.
 */
using UnityEngine;
using Battle;

public class c7_aimTargetsUI : AimTargetsUI
{
	[SerializeField]
	private Transform m_turretTargetUI = null;
	[SerializeField]
	private Transform m_turretTargetOn = null;
	[SerializeField]
	private Transform m_turretTargetOff = null;
	[SerializeField]
	private c7_reticuleUI m_turretReticule;

	public Transform CountDownTransform { get; set; }

	protected override void LateUpdate()
	{
		CountDownTransform.localPosition = ScreenCoordToNGUICoord(this.TargetPosition, 768.0f);
		m_turretTargetUI.localPosition = ScreenCoordToNGUICoord(this.TargetPosition, 768.0f);

		// The aim graphic follows AimPosition only once the player has given input.
		if (this.HadUserInput)
			m_aimTargetUI.transform.localPosition = ScreenCoordToNGUICoord(this.AimPosition, 768.0f);

		base.LateUpdate();
	}

	public override void ShowAll(bool show)
	{
		m_turretReticule.SetDisplayMode(show ? c7_reticuleUI.DisplayMode.All : c7_reticuleUI.DisplayMode.None);
		base.ShowAll(show);
	}

	public override void ShowTurretAimGraphic(bool show)
	{
		if (m_turretTargetUI.gameObject.activeSelf != show)
			m_turretTargetUI.gameObject.SetActive(show);
	}

	public override void SetTurretAimState(bool onTarget)
	{
		m_turretTargetOff.gameObject.SetActive(!onTarget);

		// In Combat the on-target graphic is hidden. In LockingResult the reticule drops to dot
		// only and the on-target graphic is left as it was.
		if (m_game.State != BattleConstants.BattleState.Combat)
		{
			if(m_game.State == BattleConstants.BattleState.LockingResult)
				m_turretReticule.SetDisplayMode(c7_reticuleUI.DisplayMode.DotOnly);
			else
				m_turretTargetOn.gameObject.SetActive(onTarget);
			}
		else
			m_turretTargetOn.gameObject.SetActive(false);
	}

	public void ShowAimTargetGraphic(bool show)
	{
		m_aimTargetUI.gameObject.SetActive(show);
	}

	/// <summary>
	/// Moves the origin to the screen centre and scales to manualHeight. On a 2048×1536 screen with
	/// a height of 768, (2048, 1536) becomes (1024, 768) × 0.5 = (512, 384).
	/// </summary>
	public static Vector3 ScreenCoordToNGUICoord(Vector3 screenPos, float manualHeight)
	{
		Vector3 nguiPos = new Vector3(screenPos.x - Screen.width / 2, 
		                              screenPos.y - Screen.height / 2, 
		                              0);
		nguiPos *= manualHeight / Screen.height;
		return nguiPos;
	}
}
