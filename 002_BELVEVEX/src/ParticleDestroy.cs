/*
 * Hides a particle effect's GameObject once its particles are gone, either when they finish on
 * their own or after a timeout that first stops emission. The object is deactivated rather than
 * destroyed. Under Never, or with no ParticleSystem, the component disables itself on its first
 * Update.
 */
using UnityEngine;

public class ParticleDestroy : MonoBehaviour 
{
	public enum DestroyType
	{
		Never,
		OnFinish,
		Timeout
	}

	[SerializeField] DestroyType m_destroyOn = DestroyType.Never;
	[SerializeField] float m_secondTimeout = 0.0f;
	
	private float m_timer = 0.0f;

	private ParticleSystem m_particleSystem = null;

	// Use this for initialization
	void Start () 
	{
		m_timer = m_secondTimeout;

		m_particleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_particleSystem == null || m_destroyOn == DestroyType.Never)
		{
			this.enabled = false;
			return;
		}

		switch (m_destroyOn)
		{
		case DestroyType.OnFinish:
            if (!m_particleSystem.IsAlive(true))
			{
				m_particleSystem.Stop(true);
                gameObject.SetActive(false);
			}
			break;

		// The timer counts down from m_secondTimeout. With 2 seconds, emission stops after about 2
		// seconds, and switching to OnFinish then hides the object once the remaining particles
		// and children die out.
		case DestroyType.Timeout:
			m_timer = m_timer - Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				m_particleSystem.Stop(true);
				m_destroyOn = DestroyType.OnFinish;
			}
			break;
		}
	}
}
