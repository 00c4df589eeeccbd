/*
 * Plays a timed show/hide sequence of child objects once Started is set, with Reset hiding
 * everything and rewinding the timer.
 */
using System;
using UnityEngine;

public class WaypointUIPanelAnimation : MonoBehaviour 
{
	public bool Started { get; set; }
	
	[Serializable]
	public class AnimationPoint {
		[SerializeField] GameObject m_root;
		[SerializeField] float m_startTime;
		[SerializeField] float m_duration;
		
		bool m_visible = false;
		
		public bool Visible { 
			get { return m_visible; }
			// SetActive is called only when the root's state differs from the new value.
			set {
				m_visible = value;
				if ( m_root != null && m_root.activeSelf != m_visible ) {
					m_root.SetActive(value);	
				}
			}
		}

		public float StartTime { get { return m_startTime; } }
		public float Duration { get { return m_duration; } }

	}
	
	[SerializeField] AnimationPoint[] m_animPoints;
	
	float m_timer;
	
	/// <summary>
	/// Leaves Started unchanged, so a running animation restarts at once from zero.
	/// </summary>
	public void Reset() {
		for ( int i = 0; i < m_animPoints.Length; ++i ) {
			m_animPoints[i].Visible = false;
		}
		m_timer = 0.0f;
	}
	
	void Start () {
        Reset();
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (Started)
        {
            m_timer += Time.deltaTime;
            for (int i = 0; i < m_animPoints.Length; ++i)
            {
                var animPoint = m_animPoints[i];

                // A point is shown for timer values in [StartTime, StartTime + Duration); for
                // example, with start 1 and duration 2 it shows from 1 s and hides at 3 s.
                if(m_timer >= (animPoint.StartTime + animPoint.Duration) || m_timer < animPoint.StartTime )
                {
                    if (animPoint.Visible)
                        animPoint.Visible = false;
                }
                else if( m_timer >= animPoint.StartTime && !animPoint.Visible )
                {
                    animPoint.Visible = true;
                }
            }
        }
	}
}
