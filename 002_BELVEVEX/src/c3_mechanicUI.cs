/*
 * Drives a tank battle HUD: a reload bar that becomes a power gauge once reloaded, four accuracy
 * markers sized from the aim bar, and a bonus gauge with a needle and percent label. Start hooks
 * game and tank state changes to show or hide the bar roots, and hooks the reload bar's OnReset to
 * restart the bar. m_bonusCharge is set on entering PreCombat or Combat and is spent by the next
 * reload reset, so only that reset gets the timed bonus phase. Each Update rebuilds the visuals
 * from AimBar_BB and ends with UpdateBar, which drives the shader slice and the bonus timer.
 */
using UnityEngine;
using Battle;

public class c3_mechanicUI : ReloadBar
{
	/// <summary>
	/// Set in Awake. OnDestroy clears it only if it still points at this object, so a newer
	/// instance is kept.
	/// </summary>
	static public c3_mechanicUI Instance { get; set; }

	[SerializeField]
	private GameObject m_movingRoot = null;
	
	[SerializeField]
	private GameObject m_powerBarRoot = null;
	
	[SerializeField]
	private Material m_reloadMaterial = null;

	[SerializeField]
	private float m_minReloadUV = 0.05f;
	
	[SerializeField]
	private float m_maxReloadUV = 0.05f;

	[SerializeField]
	private float m_maxMarkerScale = 10.45f;
	
	[SerializeField]
	private Transform[] m_markers;

	[SerializeField]
	private Transform m_powerMarker = null;

	[SerializeField]
	private Transform m_minReloadPoint = null;

	[SerializeField]
	private Transform m_maxReloadPoint = null;

	[SerializeField]
	private Transform m_minPowerPoint = null;

	[SerializeField]
	private Transform m_maxPowerPoint = null;

	[SerializeField]
	private Transform m_guageNeedleRoot;

	[SerializeField]
	private float m_minGuageAngle;

	[SerializeField]
	private float m_maxGuageAngle;

	[SerializeField]
	private TextMesh m_guageLabel;

	private AimBar_BB m_aimBar = null;
	private BattleGameAB m_game = null;
	private BattleReloadBar m_reloadBar = null;
	private BattleMechanic m_tankUnit = null;
	private KillCamera m_killCamera = null;

	private TweenBase m_tween;

	/// <summary>
	/// Seconds left in the bonus phase. UpdateBar treats any value at or above zero as still in the
	/// phase.
	/// </summary>
	private float m_bonusTimer;

	private bool m_bonusCharge = true;
	
	private float m_chargeVolumne;

	private void Awake()
	{
		c3_mechanicUI.Instance = this;
	}

	private void OnDestroy()
	{
		if (this == c3_mechanicUI.Instance)
			c3_mechanicUI.Instance = null;
	}

	/// <summary>
	/// Assumes BattleGameAB.Instance, its PlayerTankUnit with a BattleReloadBar, an AimBar_BB in
	/// the scene and a main camera all exist, because each is used without a null check.
	/// </summary>
	private void Start()
	{
		m_aimBar = FindObjectOfType(typeof(AimBar_BB)) as AimBar_BB;
		m_game = BattleGameAB.Instance;
		m_tankUnit = m_game.PlayerTankUnit;
		m_game.OnStateChange += this.GameStateChanged;
		m_tankUnit.OnStateChange += TankStateChanged;

		m_reloadBar = m_game.PlayerTankUnit.GetComponent<BattleReloadBar>();
		m_reloadBar.OnReset += this.ResetReload;

		m_killCamera = Camera.main.GetComponent<KillCamera>();

		m_powerBarRoot.gameObject.SetActive(false);

		m_tween = this.GetComponent<TweenBase>();
	}

	/// <summary>
	/// Passes the pending bonus flag and then clears it, so a second reset in the same combat is a
	/// plain one.
	/// </summary>
	private void ResetReload(BattleReloadBar reloadBar)
	{
		this.Reset(m_bonusCharge);
		m_bonusCharge = false;
	}

	public override void Reset()
	{
		Reset(false);
	}

	public override void Reset(bool bonus)
	{
		base.Reset(bonus);

		if (bonus)
		{
			m_bonusTimer = 1.25f;
			AudioManager.PlaySound("UI/AIM_BOOST");
		}
		else
			m_bonusTimer = 0.0f;
	}

	private void GameStateChanged(Battle.BattleConstants.BattleState state)
	{
		switch(state)
		{
		case Battle.BattleConstants.BattleState.PreCombat:
		case Battle.BattleConstants.BattleState.Combat:

			m_bonusCharge = true;
			m_powerBarRoot.gameObject.SetActive(true);
			m_movingRoot.gameObject.SetActive(true);

			break;

		default:
			m_powerBarRoot.gameObject.SetActive(false);
			m_movingRoot.gameObject.SetActive(false);
			break;
		}
	}

	private void TankStateChanged(TankState state)
	{
		switch(state)
		{
		case TankState.BonusCharge:
		case TankState.Reloading:
			{
			m_movingRoot.gameObject.SetActive(true);
			break;
			}
		case TankState.WaitingForReset:
			{
			m_movingRoot.gameObject.SetActive(false);
			break;
			}
		}
	}

	private void Update()
	{
		if (m_killCamera != null && m_killCamera.enabled)
		{
			m_powerBarRoot.gameObject.SetActive(false);
			return;
		}

		// Example: MissRange 0.2, PerfectRange 0.3 and GoodPoorSplit 0.5 give missPos 0.8, goodPos
		// 0.3 and OKPos 0.3 + 0.5 * 0.5 = 0.55.
		float missPos = 1.0f - m_aimBar.MissRange;
		float goodPos = m_aimBar.PerfectRange;
		float OKPos = goodPos + (missPos - goodPos) * m_aimBar.GoodPoorSplit;

		Vector3 localScale = m_markers[0].localScale;
		localScale.x = Mathf.Lerp(0.0f, m_maxMarkerScale, goodPos);
		m_markers[0].localScale = localScale;

		localScale.x = Mathf.Lerp(1.0f, m_maxMarkerScale, OKPos);
		m_markers[1].localScale = localScale;

		localScale.x = Mathf.Lerp(2.0f, m_maxMarkerScale, missPos);
		m_markers[2].localScale = localScale;

		localScale.x = Mathf.Lerp(3.0f, m_maxMarkerScale, 1.0f);
		m_markers[3].localScale = localScale;

		Vector3 powerGaugePosition = m_powerMarker.transform.position;

		// While reloading, the marker tracks reload progress. Once the reload is full it tracks
		// aim instead: cursor 0 puts it at the max power point and cursor ±1 at the min point,
		// because Lerp clamps its factor.
		if (m_reloadBar.ReloadPosition < 1.0f)
		{
			powerGaugePosition.x = Mathf.Lerp(m_minReloadPoint.position.x, m_maxReloadPoint.position.x, m_reloadBar.ReloadPosition);
		}
		else
		{
			// Do power gauge
			float position = 1.0f - Mathf.Abs(m_aimBar.CursorPosition);

			powerGaugePosition.x = Mathf.Lerp(m_minPowerPoint.position.x, m_maxPowerPoint.position.x, position);
		}

		m_powerMarker.transform.position = powerGaugePosition;

		float gaugePosition = m_aimBar.BonusAmount;
		
		m_guageNeedleRoot.transform.rotation = 
			Quaternion.AngleAxis(Mathf.Lerp(m_minGuageAngle, m_maxGuageAngle, gaugePosition), Vector3.forward);

		// A BonusAmount of 0.996 rounds to 100 and reads MAX; 0.994 rounds to 99 and reads 99%.
		int percent = Mathf.RoundToInt(gaugePosition * 100.0f);

		if (percent >= 100)
		{
			m_guageLabel.text = "MAX";
		}
		else
		{
			m_guageLabel.text = percent.ToString() + "%";
		}

		this.UpdateBar(m_reloadBar);
	}

	public override void UpdateBar(BattleReloadBar reloader)
	{
		m_reloadMaterial.SetFloat("_SliceX", Mathf.Lerp(m_minReloadUV, m_maxReloadUV, reloader.ReloadPosition));

		// A non-bonus reset leaves the timer at exactly 0, which still passes this test. The
		// branch therefore runs for one frame, and then the timer drops below zero.
		if (m_bonusTimer >= 0.0f && !m_tankUnit.DisableReloadBonusPhase)
		{
			reloader.IsReadyForCombat = false;

			// The boost sound's Power parameter is pushed only when StepVolume returns true.
			if (Utilities.StepVolume(reloader.LockBonusPosition * 100.0f, ref m_chargeVolumne, 20))
				AudioManager.UpdateSound("UI/AIM_BOOST", "Power", m_chargeVolumne);

			m_bonusTimer -= Time.deltaTime; 

			if (m_bonusTimer < 0.0f)
			{
				AudioManager.StopSound("UI/AIM_BOOST");
			}

			m_reloadMaterial.color = Color.Lerp(Color.white, Color.grey, m_tween.TweenValue);
		}
		else
		{
			reloader.IsReadyForCombat = true;
			m_reloadMaterial.color = Color.white;
		}
	}
}
