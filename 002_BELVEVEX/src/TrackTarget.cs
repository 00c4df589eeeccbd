/*
 * Moves this object to follow the target tank's screen position as seen through m_camera. The
 * screen point becomes a world point 100 units in front of the camera, rounded to whole units in x
 * and y, at this object's own depth. The object either jumps there, or eases toward it by a
 * fraction of the gap each frame. With fixed movement on finish, once it comes within the radius
 * it jumps from then on, until it is enabled again.
 */
using UnityEngine;

public class TrackTarget : MonoBehaviour
{
	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private bool m_smoothMovement;

    [SerializeField]
    private float m_smoothOverSpeed = 1;

	[SerializeField]
	private bool m_fixedMovementOnFinish;

    [SerializeField]
    private float m_fixedMovementRadiusSqr = 25 * 25;

	private bool m_hasFinishedSmoothing;

	private BattleMechanic m_targetUnit;

	private void OnEnable()
	{
		// Re-enabling starts the smoothing again from wherever the object is.
		m_hasFinishedSmoothing = false;
	}

    private void Start()
    {
        if ( BattleGameAB.Instance != null )
        {
            m_targetUnit = BattleGameAB.Instance.TargetTankUnit;
        }
    }

	private void LateUpdate()
	{
		if ( m_targetUnit != null )
		{
			Vector3 screenPosition = m_targetUnit.ScreenPos;
			// Screen point z is the distance from the camera at which the world point is placed.
			screenPosition.z = 100.0f;
			
			Vector3 targetWordPos = m_camera.ScreenToWorldPoint( screenPosition );

			// Rounding to whole world units keeps the object from drifting by fractions as the
			// tank moves.
			targetWordPos.x = Mathf.RoundToInt( targetWordPos.x );
			targetWordPos.y = Mathf.RoundToInt( targetWordPos.y );
			targetWordPos.z = transform.position.z;

			if ( m_smoothMovement )
			{
				if ( m_fixedMovementOnFinish )
				{
                    // Compares squared distances; the default 625 means within 25 units. The flag
                    // stays set once reached.
                    if ( (targetWordPos - transform.position).sqrMagnitude < m_fixedMovementRadiusSqr )
					{
						m_hasFinishedSmoothing = true;
					}
					
					if ( m_hasFinishedSmoothing )
					{
						transform.position = targetWordPos;
					}
					else
					{
                        // Covers deltaTime × speed of the remaining gap each frame: with deltaTime
                        // 0.02 and speed 1, 2% of the distance.
                        transform.position += ( targetWordPos - transform.position ) * ( Time.deltaTime * m_smoothOverSpeed );
					}
				}
				else
				{
                    transform.position += ( targetWordPos - transform.position ) * ( Time.deltaTime * m_smoothOverSpeed );
				}
			}
			else
			{
				transform.position = targetWordPos;
			}
		}
	}
}
