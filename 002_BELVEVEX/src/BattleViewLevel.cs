using UnityEngine;

public class BattleViewLevel : MonoBehaviour
{
	ExplosionReactionScript[] m_explosionEffects;
	
	void Awake()
	{
		// Collected once at startup, so reaction scripts added under this object later never
		// receive explosions.
		m_explosionEffects = GetComponentsInChildren<ExplosionReactionScript>();
	}
	
	/// <summary>
	/// An explosion has occured - pass the information on to 'interactive' level components
	/// </summary>
	/// <param name="position">World position of the explosion effect.</param>
	public void ReactToExplosion(Vector3 position)
	{
		// Every reaction script gets the same world position; each one decides on its own how far
		// away counts.
		foreach (ExplosionReactionScript explosion in m_explosionEffects)
		{
			explosion.Explosion(position);
		}
	}
}
