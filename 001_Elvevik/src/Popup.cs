using UnityEngine;

/// <summary>
/// Base for every dialog the PopupManager shows; it is created inactive and only activated, placed
/// and opened by the manager.
/// </summary>
public class Popup : MonoBehaviour 
{
   #region Serialized fields

   /// <summary>
   /// The UI camera will be the camera registered in the frontend manager.
   /// </summary>
   [SerializeField] UIAnchor m_anchor = null;
    public System.Action OnClosed=null;
    public bool REGISTERWATCHVEDIO = false;
   #endregion

   #region Members	

   // Does this popup pause the game when it is shown
   [SerializeField] bool m_doesPauseGame = true;

   // The BG colour that is shown behind the scene
   [SerializeField] Color m_BGCol = new Color( 0, 0, 0, 0.75f );

   // The local position that the popup will be shown. The z value should be 
   // nothing else other than zero.
   [SerializeField] Vector3 m_localPosition = new Vector3 ( -0.5f, 0.5f, 0 );

   private string m_popupID = string.Empty; 
   private bool m_canTapThrough = true;
   #endregion

   #region Properties
   
   public UIAnchor Anchor
   {
      get{ return m_anchor; }
      set{ m_anchor = value; }
   }

   public bool DoesPauseGame
   {
      get{ return m_doesPauseGame; }
   }

   public string PopupID
   {
      get{ return m_popupID; }
      set{ m_popupID = value; }
   }

   public Color BGColor
   {
      get{ return m_BGCol; }
   }

   public Vector3 LocalPosition
   {
      get{ return m_localPosition; }
   }

   public bool CanTapThrough
   {
      get { return m_canTapThrough; }
      set { m_canTapThrough = value; }
   }
   #endregion

   /// <summary>
   /// Called once the gameobject is instantiated to initialise the popup.
   /// </summary>
   public virtual void Open()
   {

   }

   /// <summary>
   /// When touched outside the bounds of the popup do whatever the popup requires
   /// </summary>
   public virtual void OnTapThrough()
   {
      // Default tap-outside behaviour closes the popup; subclasses override this to keep it open
      // or do something else.
      Close();
   }

   /// <summary>
   /// When closed, the popup will remove itself from the screen and from the popup manager.
   /// </summary>
   public void Close()
   {
		// The callback runs before the manager destroys the game object, so handlers can still
		// read this popup's state.
		if (OnClosed != null)
		{
			OnClosed();
		}

      // Without a manager the callback still fires, but the object is neither destroyed nor
      // unpaused.
      if( PopupManager.Instance != null )
      {
         PopupManager.Instance.ClosePopupMessage( this );
      }
   }
}
