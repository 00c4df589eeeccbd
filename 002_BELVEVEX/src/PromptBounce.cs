/*
 * Bobs the object along its local y or x axis from the position it had in Start, using a smoothed
 * ping-pong in real time, so it keeps moving when time scale is zero. The random offset puts
 * several prompts out of step with each other.
 */
using UnityEngine;

public class PromptBounce : MonoBehaviour
{
	enum BounceDirection
	{
		UpAndDown,
		LeftAndRight
	}

	[SerializeField]
	private BounceDirection m_direction;

	[SerializeField]
	private float m_bounceLength = 0.05f;

	[SerializeField]
	private float m_bounceSpeed = 1.0f;

	private Vector3 m_startPos;

	private float m_offset;

	void Start()
	{
		m_startPos = transform.localPosition;
		m_offset = Random.Range( 0.0f, m_bounceSpeed );
	}

	// Update is called once per frame
	void Update()
	{
		float alpha = Mathf.PingPong( ( Time.realtimeSinceStartup + m_offset ) * m_bounceSpeed, 1.0f );
		// This is smoothstep, 3a² − 2a³, which eases at both ends: alpha 0.25 gives 0.15625 and
		// alpha 0.5 gives 0.5.
		float scale = ( 3.0f - 2.0f * alpha ) * Mathf.Pow( alpha, 2.0f );
		
		if ( m_direction == BounceDirection.UpAndDown )
		{
			transform.localPosition = new Vector3( transform.localPosition.x, m_startPos.y + ( m_bounceLength * scale ), transform.localPosition.z ); 
		}
		else if ( m_direction == BounceDirection.LeftAndRight )
		{
			transform.localPosition = new Vector3( m_startPos.x + ( m_bounceLength * scale ), transform.localPosition.y, transform.localPosition.z ); 
		}
	}
}
