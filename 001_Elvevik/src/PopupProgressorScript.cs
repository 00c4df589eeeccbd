using UnityEngine;

/// <summary>
/// Popup progressor is attached to items in a popup to let the player manually follow the next step of the popup process, 
/// whether it be closing the popup or varying this further by registering a 'tap thru'.
/// </summary>
[AddComponentMenu("NGUI/Lordatec/Popup Progressor")] // We'll display this in the NGUI Lordatec menu
public class PopupProgressorScript : MonoBehaviour 
{
   #region Serialized fields

   /// <summary>
   /// Reference to the popup to close when the player presses continue / OK etc.
   /// </summary>
   [SerializeField] Popup         m_popup      = null;
   [SerializeField] UIButtonMessage m_button   = null;
   [SerializeField] BoxCollider[] m_bounds = null;

   #endregion
   #region Data

   /// <summary>
   /// Set on press and checked again on release, so both have to land outside the popup bounds.
   /// </summary>
   private bool m_tapThruAllowed = false;
   private Camera m_Cam = null;
   private Vector3 m_mousePos;
   #endregion
   /// <summary>
   /// Initialise
   /// </summary>
   private void Start()
   {
      // Look first for a UICamera among our ancestors. This is set if the panel is under a UIRoot.
      int layer = this.gameObject.layer;
      UICamera cam = UICamera.FindCameraForLayer(layer);
      // The NGUI camera for this layer is preferred, with the plain camera search as the fallback.
      m_Cam = (cam != null) ? cam.cachedCamera : NGUITools.FindCameraForLayer(layer);
   }

   /// <summary>
   /// Update every frame
   /// </summary>
   private void Update()
   {
		// We are using OnClickDown instead of OnClick because we want to complete the click before activating a "click thru" that might not
		// even pass over the clickable item that was orignally clicked (like tapping an image to close a popup).
		if (Input.GetMouseButtonDown (0)) {
			m_mousePos = Input.mousePosition;
			// The press position is kept because the release is tested at the last held position,
			// not at the release point.
			m_tapThruAllowed = AllowTapThrough (m_mousePos);

		} else if (Input.GetMouseButtonUp (0) && m_tapThruAllowed) {
			m_tapThruAllowed = AllowTapThrough (m_mousePos);
			if (m_tapThruAllowed && m_popup.CanTapThrough) {
				OnTapThrough ();
				m_tapThruAllowed = false;
			}
	
		}  else if (Input.GetMouseButton (0)) {
			m_mousePos = Input.mousePosition;
		}


       // The back key acts as a tap only on popups that have a button and only while the menu
       // state is the popup screen; clearing the flag stops it firing again next frame.
       if(m_button!=null && BackKeyEnums.m_activeBackKey && BackKeyEnums.m_exitBackKey && BackKeyEnums.m_menuState == menuState.POP_SCREEN) {
        Debug.Log("------------------PopupProgressorScript----------------------"+gameObject.name);
        OnTapThrough();
        BackKeyEnums.m_exitBackKey = false;
        }
   }
   /// <summary>
   /// Checks whether or not the player is allowed to tap thru
   /// </summary>
       bool AllowTapThrough( Vector3 mousePos )
	{

		// With no bounds or no camera nothing counts as inside, so every tap counts as outside.
		if( !ClickedPanel( mousePos ) )	// if the touch is outside the popup bounds, allow the "click thru"
		{
			return true;
		}

		return false;
	}

   /// <summary>
   /// Check to see if the user has clicked the defined panel
   /// </summary>
   bool ClickedPanel( Vector3 mousePos )
   {
      if( ( m_bounds != null ) && ( m_Cam != null ) )
      {
         // NOTE: Really WANTING UICamera.lastHit but it's max view distance is too small! Highlight 800m away in behind car test
         foreach( BoxCollider collider in m_bounds )
         {
            RaycastHit hit;
            // Rays are limited to 1000 units; a bounds collider further away than that is never
            // hit.
            if( collider != null && collider.Raycast( m_Cam.ScreenPointToRay( mousePos ), out hit, 1000.0f ) )
            {
               return true;
            }
         }
      }

      return false;
   }
   /// <summary>
   /// Trigger the tap thru defined in the inspector
   /// </summary>
   protected void OnTapThrough()
   {
	  if (m_button != null) {
		// For click-triggered buttons the press is sent as true, so the button only fires once a
		// release follows.
		if(m_button.trigger == UIButtonMessage.Trigger.OnClick){
			// Send a dummy press event. this should set the int (i don't know how to describe the bool)
			// to pressed, once !pressed this will invoke the click event, which will trigger the button 
			// to send out its message.
			m_button.SendMessage("OnPress",true);
		}else{
			m_button.SendMessage("OnPress",false);
		}
      } else if( m_popup != null ) {
         // Without a button the popup's own tap-outside behaviour runs, which closes it by
         // default.
         m_popup.OnTapThrough();
      }
   }
}
