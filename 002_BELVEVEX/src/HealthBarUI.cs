/*
 * Base class holding a health value and a Show flag, both virtual so subclasses can react when
 * they are assigned.
 */
using UnityEngine;

public class HealthBarUI : TutorialUIPrompt {
	[SerializeField]
	private float m_health;

	public virtual float Health
	{
		get
		{
			return this.m_health;
		}
		set
		{
			this.m_health = value;
		}
	}

	public virtual bool Show { get; set; }
}
