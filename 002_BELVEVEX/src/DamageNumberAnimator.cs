/*
 * Shows a floating damage number, or the localized miss text, beside one tank's health bar
 * whenever the battle reports a hit on that tank. Awake subscribes OnTankHit to the controller's
 * hit event. OnTankHit picks colour, text and size from the shot quality, places the label at the
 * bar's fill edge and restarts a countdown. Update then drives alpha, scale and position from the
 * curves until the countdown ends, and afterwards hides the label.
 */
using System;
using Battle;
using UnityEngine;

public class DamageNumberAnimator : MonoBehaviour {
	[SerializeField]
	private BattleHUDConnector m_connector;
	[SerializeField]
	private UILabel m_number;
	[SerializeField]
	private UIFilledSprite m_healthBar;
	[HideInInspector]
	[SerializeField]
	public AnimationCurve m_alphaCurve;
	[HideInInspector]
	[SerializeField]
	public AnimationCurve m_sizeCurve;
	[HideInInspector]
	[SerializeField]
	public AnimationCurve m_perfectSizeCurve;
	[HideInInspector]
	[SerializeField]
	public AnimationCurve m_xMovementCurve;
	[SerializeField]
	[HideInInspector]
	public AnimationCurve m_yMovementCurve;
	[SerializeField]
	private bool m_forPlayer = true;
	[SerializeField]
	private float m_animationTime = 1f;
	[SerializeField]
	private float m_perfectSize = 60f;
	[SerializeField]
	private float m_normalSize = 60f;
	[SerializeField]
	private float m_missSize = 60f;
	[SerializeField]
	private Color m_perfectColor = Color.magenta;
	[SerializeField]
	private Color m_normalColor = Color.red;
	[SerializeField]
	private Color m_missColor = Color.gray;
	[SerializeField]
	private float m_yMovement = -80f;
	private float m_timer;
	private string m_missStr = string.Empty;
	/// <summary>
	/// Start records the authored label position. Each hit overwrites only x and z, so the vertical
	/// drift always starts from the authored y.
	/// </summary>
	private Vector3 m_spawnPos;
	private float m_spawnSize;
	private BattleConstants.ShotQuality m_quality;

	private BattleGameAB m_game;

	public void Awake()
	{
		this.m_game = this.m_connector.BattleController;
		this.m_game.OnTankHit += new Action<TankHit>(this.OnTankHit);
	}

	public void Destroy()
	{
		this.m_game.OnTankHit -= new Action<TankHit>(this.OnTankHit);
	}

	public void Start()
	{
		this.m_number.enabled = false;
		this.m_spawnPos = this.m_number.transform.localPosition;
		this.m_missStr = Localiser.Instance.GetString("id_miss");
	}

	public void Update()
	{
		if (this.m_timer > 0f)
		{
			this.m_timer -= Time.deltaTime;
			// Progress runs from 0 to 1: with m_animationTime 1 and 0.25 s left, time is 0.75. The
			// clamp holds it at 1 once the timer goes negative on the last frame.
			float time = Mathf.Clamp01(1f - this.m_timer / this.m_animationTime);
			this.m_number.color = new Color(this.m_number.color.r, this.m_number.color.g, this.m_number.color.b, this.m_alphaCurve.Evaluate(time));
			float x = (this.m_quality != BattleConstants.ShotQuality.Perfect) ? this.m_sizeCurve.Evaluate(time) : this.m_perfectSizeCurve.Evaluate(time);
			this.m_number.transform.localScale = new Vector3(this.m_spawnSize, this.m_spawnSize, 1f) * x;
			Vector3 localPosition = this.m_number.transform.localPosition;
			// x slides from the spawn point toward the parent's origin as its curve goes from 0 to
			// 1, while y drifts by m_yMovement (default -80) along its own curve.
			localPosition.x = Mathf.Lerp(this.m_spawnPos.x, 0f, this.m_xMovementCurve.Evaluate(time));
			localPosition.y = Mathf.Lerp(this.m_spawnPos.y, this.m_spawnPos.y + this.m_yMovement, this.m_yMovementCurve.Evaluate(time));
			this.m_number.transform.localPosition = localPosition;
		}
		else if (this.m_number.enabled)
		{
			this.m_number.enabled = false;
		}
	}

	public void OnTankHit(TankHit hit)
	{
		// Hits arriving while this object is inactive are ignored.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if ((hit.HitTankUnit == this.m_game.PlayerTankUnit && this.m_forPlayer) || (hit.HitTankUnit == this.m_game.TargetTankUnit && !this.m_forPlayer))
		{
			if (hit.ShotDetails.Quality == BattleConstants.ShotQuality.Perfect)
			{
				this.m_number.color = this.m_perfectColor;
				this.m_number.text = ((int)hit.ShotDetails.DamageDealt).ToString();
				this.m_spawnSize = this.m_perfectSize;
			}
			else if (hit.ShotDetails.Quality == BattleConstants.ShotQuality.Good || hit.ShotDetails.Quality == BattleConstants.ShotQuality.Poor)
			{
				this.m_number.color = this.m_normalColor;
				this.m_number.text = ((int)hit.ShotDetails.DamageDealt).ToString();
				this.m_spawnSize = this.m_normalSize;
			}
			else
			{
				this.m_number.color = this.m_missColor;
				this.m_number.text = this.m_missStr;
				this.m_spawnSize = this.m_missSize;
			}
			this.m_quality = hit.ShotDetails.Quality;
			this.m_timer = this.m_animationTime;
			this.m_spawnPos.x = this.m_healthBar.transform.localPosition.x;
			this.m_spawnPos.z = this.m_number.transform.localPosition.z;
			// The spawn sits at the bar's fill edge: a bar scaled 200 at fill 0.4 shifts the label
			// 80 units from the bar's x, toward negative x for the player and positive x for the
			// enemy.
			if (this.m_forPlayer)
			{
				this.m_spawnPos.x -= this.m_healthBar.transform.localScale.x * this.m_healthBar.fillAmount;
			}
			else
			{
				this.m_spawnPos.x += this.m_healthBar.transform.localScale.x * this.m_healthBar.fillAmount;
			}
			this.m_number.transform.localPosition = this.m_spawnPos;
			this.m_number.enabled = true;
		}
	}
}
