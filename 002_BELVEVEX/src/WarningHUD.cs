/*
 * Shows a warning or danger label and sound, checked each frame, based on how close the target
 * tank is to firing. The two sound flags make each sound start once per change and stop the other,
 * and disabling the component stops both. Tutorials show nothing.
 */
using UnityEngine;

public class WarningHUD : MonoBehaviour
{
	[SerializeField]
	private BattleHUDConnector m_HUDConnector;
	[SerializeField]
	private GameObject m_warningLabel;
	[SerializeField]
	private GameObject m_dangerLabel;

	/// <summary>
	/// Track which alert this component last started, so PlaySound is not called every frame.
	/// </summary>
	private bool m_warningSndPlaying = false;
	private bool m_dangerSndPlaying = false;

	private void PlayWarningSound()
	{
		if(!m_warningSndPlaying)
		{
			AudioManager.PlaySound("IncomingWarning");
			AudioManager.StopSound("IncomingAlert");
			m_warningSndPlaying = true;
			m_dangerSndPlaying = false;
		}
	}
	
	private void PlayDangerSound()
	{
		if(!m_dangerSndPlaying)
		{
			AudioManager.PlaySound("IncomingAlert");
			AudioManager.StopSound("IncomingWarning");
			m_warningSndPlaying = false;
			m_dangerSndPlaying = true;
		}
	}
	
	private void StopSounds()
	{
		if(m_warningSndPlaying)
		{
			AudioManager.StopSound("IncomingWarning");
			m_warningSndPlaying = false;
		}
		if(m_dangerSndPlaying)
		{
			AudioManager.StopSound("IncomingAlert");
			m_dangerSndPlaying = false;
		}
	}

	void OnDisable()
	{
		StopSounds();
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_HUDConnector != null)
		{
			if(!m_HUDConnector.BattleController.IsTutorial)
			{
				// A target that is not a DefaultMechanic, or missing labels, leave the labels and
				// sounds as they were.
				DefaultMechanic tank = m_HUDConnector.BattleController.TargetTankUnit as DefaultMechanic;
				if(tank != null && m_warningLabel != null && m_dangerLabel != null)
				{
					// Alerts apply only when the reload delay is effectively zero; any delay
					// clears them.
					if(tank.ReloadBar.ReloadDelay <= float.Epsilon)
					{
						// Escalation: reloading at 0.8 gives warning; aiming with AimingWait 0.2
						// gives danger and with 0.5 warning; firing and waiting for reset give
						// danger; other states clear.
						if(tank.State == TankState.Reloading && tank.ReloadBar.ReloadPosition >= 0.75f)
						{
							PlayWarningSound();
							m_warningLabel.SetActive(true);
							m_dangerLabel.SetActive(false);
						}
						else if(tank.State == TankState.Aiming)
						{
							if(tank.AimingWait < 0.3f)
							{
								PlayDangerSound();
								m_warningLabel.SetActive(false);
								m_dangerLabel.SetActive(true);
							}
							else
							{
								PlayWarningSound();
								m_warningLabel.SetActive(true);
								m_dangerLabel.SetActive(false);
							}
						}
						else if(tank.State == TankState.Firing)
						{
							PlayDangerSound();
							m_warningLabel.SetActive(false);
							m_dangerLabel.SetActive(true);
						}
						else if(tank.State == TankState.WaitingForReset)
						{
							PlayDangerSound();
							m_warningLabel.SetActive(false);
							m_dangerLabel.SetActive(true);
						}
						else
						{
							StopSounds();
							m_warningLabel.SetActive(false);
							m_dangerLabel.SetActive(false);
						}
					}
					else
					{
						StopSounds();
						m_warningLabel.SetActive(false);
						m_dangerLabel.SetActive(false);
					}
				}
			}
			else
			{
				StopSounds();
				m_warningLabel.SetActive(false);
				m_dangerLabel.SetActive(false);
			}
		}
		else
		{
			StopSounds();
			m_warningLabel.SetActive(false);
			m_dangerLabel.SetActive(false);
		}
	}
}
