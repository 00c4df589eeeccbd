/*
 * On waypoint enter, looks up a HUD panel by its configured name, shows it and restarts its
 * animation; on exit, hides it.
 */
using UnityEngine;

public class WaypointUIPanel : MonoBehaviour 
{
	[SerializeField] string m_uiRootName;

	GameObject m_uiObject;
	
	public void Awake() {
	}

	void Start () {
	}

	public void OnWaypointEnter() {
		// Without a HUD instance, the panel found on an earlier enter is reused.
		if ( GlobalHUD.Instance != null ) 
		{
			m_uiObject = GlobalHUD.Instance.GetUIPanel(m_uiRootName);	
		}
			
		// Show
		if (m_uiObject != null ) {
			m_uiObject.SetActive( true );
			WaypointUIPanelAnimation panelAnim = m_uiObject.GetComponent<WaypointUIPanelAnimation>();
			if ( panelAnim != null ) {
				// Resets before starting, so every entry replays the animation from time zero with
				// all parts hidden.
				panelAnim.Reset();
				panelAnim.Started = true;
			}
		}
	}
	
	public void OnWaypointExit() {
		if ( m_uiObject != null ) {
			m_uiObject.SetActive(false);	
		}
	}
}
