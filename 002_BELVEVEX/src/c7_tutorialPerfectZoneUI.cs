/*
 * Each frame, copies the perfect-marker position of four radial marker sets onto four tutorial
 * transforms, one per side.
 */
using UnityEngine;
using System;
using Battle;

public class c7_tutorialPerfectZoneUI : MonoBehaviour
{
	[Serializable]
	private class PerfectZoneMarker
	{
		public Transform MarkerTransform;
		public RadialMarkersUI Markers;
		
		public void UpdateMarker()
		{
			MarkerTransform.position = Markers.PerfectMarker.position;
		}
	}
	
	[SerializeField]
	private PerfectZoneMarker m_leftPerfectMarker;
	[SerializeField]
	private PerfectZoneMarker m_topPerfectMarker;
	[SerializeField]
	private PerfectZoneMarker m_rightPerfectMarker;
	[SerializeField]
	private PerfectZoneMarker m_bottomPerfectMarker;

	private void Update()
	{
		m_leftPerfectMarker.UpdateMarker();
		m_topPerfectMarker.UpdateMarker();
		m_rightPerfectMarker.UpdateMarker();
		m_bottomPerfectMarker.UpdateMarker();
	}
}
