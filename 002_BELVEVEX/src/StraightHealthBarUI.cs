/*
 * Horizontal health bar that moves its fill toward the Health value set from outside and shows a
 * flashing impact strip for recent damage. Update raises tiny non-zero health to 0.03, runs the
 * impact logic, then moves the fill and the marker. UpdateImpactFlashing detects drops by
 * comparing Health with the last value, restarts the flash timer, delays and bleeds the impact
 * strip, and plays the hit animations at full HUD level. BarStyle chooses whether the main fill or
 * the impact strip bleeds down gradually.
 */
using UnityEngine;

public class StraightHealthBarUI : HealthBarUI {
	[SerializeField]
	private UIFilledSprite m_sliderUI;
	[SerializeField]
	private UIFilledSprite m_impactUI;
	[SerializeField]
	private Transform m_marker;
	[SerializeField]
	private Animation[] m_hitAnims;
	[SerializeField]
	private float m_flashRate = 2f;
	[SerializeField]
	private float m_flashAmount = 0.1f;
	[SerializeField]
	private float m_flashDuration = 1.5f;
	[SerializeField]
	private float m_bleedSpeed = 0.5f;
	[SerializeField]
	private float m_bleedDelayTime = 0.5f;
	private float m_flashTimer;
	private float m_bleedDelay;
	/// <summary>
	/// Health fractions start at full (1), so starting at full health triggers no flash.
	/// </summary>
	private float m_desiredHealth = 1f;
	private float m_currentHealth = 1f;
	private float m_lastHealth = 1f;
	private float m_flashHealth = 1f;
	private float m_flashAlpha = 1f;
	[SerializeField]
	private StraightHealthBarUI.BarStyle m_barStyle = StraightHealthBarUI.BarStyle.BleedImpact;

	/// <summary>
	/// Show maps straight to the GameObject's active state, so hiding the bar also stops its
	/// Update.
	/// </summary>
	public override bool Show
	{
		get
		{
			return base.gameObject.activeSelf;
		}
		set
		{
			if (value != base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(value);
			}
		}
	}

	private void Awake()
	{
		if (this.m_impactUI != null)
		{
			this.m_flashAlpha = this.m_impactUI.alpha;
		}
		this.ResetAnimations();
	}

	private void Update()
	{
		if (this.m_sliderUI != null)
		{
			float health = base.Health;
			// Health between 0 and 0.03 is raised to 0.03 so a nearly dead tank still shows a
			// sliver; exactly 0 stays empty.
			if (health > 0f && health < 0.03f)
			{
				health = 0.03f;
			}
			this.m_desiredHealth = health;
			this.UpdateImpactFlashing();
			float step = this.m_desiredHealth - this.m_currentHealth;
			if (Time.deltaTime > 0f)
			{
				if (this.m_barStyle == StraightHealthBarUI.BarStyle.BleedHealth)
				{
					// In BleedHealth the fill may drop by at most m_bleedSpeed per second (0.5
					// gives 0.25 over half a second), but it rises at once.
					step = Mathf.Clamp(step, -this.m_bleedSpeed * Time.deltaTime, 1f);
				}
				else
				{
					step = Mathf.Clamp(step, -1f, 1f);
				}
			}
			else
			{
				step = Mathf.Clamp(step, -1f, 1f);
			}
			this.m_currentHealth += step;
			this.m_sliderUI.fillAmount = this.m_currentHealth;
			if (this.m_marker != null)
			{
				Vector3 localPosition = this.m_marker.localPosition;
				localPosition.x = this.m_currentHealth * this.m_sliderUI.transform.localScale.x;
				this.m_marker.localPosition = localPosition;
			}
		}
	}

	private void UpdateImpactFlashing()
	{
		if (this.m_currentHealth == this.m_desiredHealth)
		{
			this.m_flashTimer = Mathf.Clamp(this.m_flashTimer - Time.deltaTime, 0f, 10f);
		}
		if (base.Health < this.m_lastHealth)
		{
			if (this.m_flashTimer <= 0f)
			{
				// The impact strip freezes at the pre-hit fill only when no flash is running, so
				// hits in quick succession extend one strip from the first hit's level.
				this.m_flashHealth = this.m_currentHealth;
			}
			this.m_flashTimer = this.m_flashDuration;
			this.m_bleedDelay = this.m_bleedDelayTime;
			this.m_lastHealth = base.Health;
			if (FeatureSelector.HudLevel == FeatureSelector.FeatureLevel.Full)
			{
				this.TriggerAnimations();
			}
		}
		else
		{
			this.m_lastHealth = base.Health;
		}
		float alpha = this.m_flashAlpha;
		if (this.m_flashAmount > 0f && this.m_flashRate > 0f)
		{
			// Alpha pulses between (1 - amount) and 1 times the base: with base 1 and amount 0.1
			// it ping-pongs from 0.9 to 1.0.
			alpha = Mathf.PingPong(Time.timeSinceLevelLoad * this.m_flashRate, alpha * this.m_flashAmount) + alpha * (1f - this.m_flashAmount);
		}
		if (this.m_impactUI != null)
		{
			this.m_impactUI.fillAmount = this.m_flashHealth;
		}
		if (this.m_barStyle == StraightHealthBarUI.BarStyle.BleedImpact)
		{
			float step = this.m_desiredHealth - this.m_flashHealth;
			this.m_bleedDelay -= Time.deltaTime;
			if (this.m_bleedDelay < 0f)
			{
				step = Mathf.Clamp(step, -this.m_bleedSpeed * Time.deltaTime, 1f);
				this.m_flashHealth += step;
			}
			// Once the strip has caught up with the health, it becomes invisible.
			if (step == 0f)
			{
				alpha = 0f;
			}
		}
		else
		{
			// In BleedHealth the strip fades out linearly as the flash timer runs down.
			float flashFraction = Mathf.Clamp01(this.m_flashTimer / this.m_flashDuration);
			alpha *= flashFraction;
		}
		if (this.m_impactUI != null)
		{
			this.m_impactUI.alpha = alpha;
		}
	}

	private void ResetAnimations()
	{
		if (this.m_hitAnims != null)
		{
			foreach (Animation animation in this.m_hitAnims)
			{
				animation.gameObject.SetActive(false);
			}
		}
	}

	private void TriggerAnimations()
	{
		if (this.m_hitAnims != null)
		{
			foreach (Animation animation in this.m_hitAnims)
			{
				if (!animation.gameObject.activeSelf)
				{
					animation.gameObject.SetActive(true);
				}
				animation.Play();
			}
		}
	}

	public enum BarStyle
	{
		BleedHealth,
		BleedImpact
	}
}
