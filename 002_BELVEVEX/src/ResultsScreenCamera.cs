/*
 * Frames the player tank for the results screen. It picks a random preferred orbit preset and aims
 * it at the tank or its turret. If that camera position would sit at or below the terrain surface,
 * it switches to a random safe preset. It then hands the orbit provider, wrapped in the
 * elasticator when the preset has nonzero elasticity, to the camera controller, starting from the
 * camera's current frame.
 */
using UnityEngine;
using System;

public class ResultsScreenCamera : MonoBehaviour 
{
	#region Fields
	
	[SerializeField] private CameraController m_camController;
	[SerializeField] private OrbitCameraFrameProvider m_orbitFrameProvider;
	
	[SerializeField] private ResultScreenCameraPreset[] m_preferedPresets;
	[SerializeField] private ResultScreenCameraPreset[] m_safePresets;

	[SerializeField] private CameraFrameElasticator m_elasticator;

	public GameObject PlayerTank;

	#endregion


	#region Methods
	
	public void Show() 
	{
		if( m_camController != null && m_orbitFrameProvider != null )
		{
			// The integer Range excludes its upper bound, so the array needs at least one preset.
			int index = UnityEngine.Random.Range(0, m_preferedPresets.Length);
			ResultScreenCameraPreset preset = m_preferedPresets[ index ];

			if( preset.RelativeToTurret )
			{
				m_orbitFrameProvider.Target = PlayerTank.GetComponent<TurretControl>().Turret.transform;
			}
			else
			{
				m_orbitFrameProvider.Target = PlayerTank.transform;
			}
			
			m_orbitFrameProvider.LoadFromPreset( preset.OrbitPreset );
			Vector3 cameraPos = m_orbitFrameProvider.GetFrame().GetCameraPosition();
			
			if( Terrain.activeTerrain != null )
			{
				// SampleHeight is relative to the terrain's origin, so the terrain's world y is
				// added. With the terrain at y=10 and a sample of 5, the surface is at 15, and a
				// camera at y=14 triggers the fallback.
				if( Terrain.activeTerrain.SampleHeight( cameraPos ) + Terrain.activeTerrain.transform.position.y >= cameraPos.y )
				{
					// we hit the ground, use a safe spot
					index = UnityEngine.Random.Range( 0, m_safePresets.Length );
					// The safe preset is not height-checked again.
					preset = m_safePresets[ index ];
					
					if( preset.RelativeToTurret )
					{
						m_orbitFrameProvider.Target = PlayerTank.GetComponent<TurretControl>().Turret.transform;
					}
					else
					{
						m_orbitFrameProvider.Target = PlayerTank.transform;
					}
					
					m_orbitFrameProvider.LoadFromPreset( preset.OrbitPreset );
				}
			}
			
			m_camController.enabled = true;
			// Seeding the controller with the current camera frame makes the preset's transition
			// start from where the camera already is.
			m_camController.SetFrame(CameraFrame.CreateFromCamera(camera));

			// A zero elasticity skips the elasticator, and the orbit provider drives the camera
			// directly.
			if( m_elasticator != null && preset.Elasticity != 0f )
			{
				m_elasticator.Provider = m_orbitFrameProvider;
				m_elasticator.Elasticity = preset.Elasticity;
				m_camController.SetFrameProvider( m_elasticator, preset.Transition );
			}
			else
			{
				m_camController.SetFrameProvider(m_orbitFrameProvider, preset.Transition );
			}
		}
	}

	public void Reset()
	{
		if( m_camController != null )
		{
		}
	}
	#endregion
}
