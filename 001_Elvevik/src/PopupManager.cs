using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the correct placement and presentation of popup background and foreground.
/// </summary>
public class PopupManager : MonoBehaviour
{
   #region Constants
   
   /// <summary>
   /// Key for the popup title text
   /// </summary>
	public const string c_titleKey      = "title"; 

   /// <summary>
   /// Key for the popup body text
   /// </summary>
	public const string c_bodyKey       = "body";

   /// <summary>
   /// Key for the name of the image to use
   /// </summary>
   public const string c_imageNameKey  = "image_name";
	
   #region Ok button

   /// <summary>
   /// Key for the ok button text
   /// </summary>
	public const string c_okButtonKey   = "ok_text"; 

   /// <summary>
   /// Key for the object to call on ok button press
   /// </summary>
	public const string c_okCallbackKey = "ok_callback";

   #endregion

   #region Cancel button

   /// <summary>
   /// Key for the cancel button text
   /// </summary>
	public const string c_cancelButtonKey   = "cancel_text"; 

   /// <summary>
   /// Key for the object to call on cancel button press
   /// </summary>
	public const string c_cancelCallbackKey = "cancel_callback";

   #endregion

   #region Action
   
   /// <summary>
   /// Key for the action button text
   /// </summary>
	public const string c_actionButtonKey   = "action_text"; 

   /// <summary>
   /// Key for the object to call on action button press
   /// </summary>
	public const string c_actionCallbackKey = "action_callback";

   #endregion

   /// <summary>
   /// Key for the override flag for the popup
   /// </summary>
	public const string c_popupOverride     = "popup_override";

   #endregion

   #region +Inner Classes
	/// <summary>
	/// We are not interested in actual priority, simply the fact that we can queue at head or tail
	/// </summary>
	public class PopupQueue<T> : List<T>
	{
      /// <summary>
      /// Put the item in the queue
      /// </summary>
      /// <param name="item">Item being queued</param>
		public void EnqueueAtHead( T item )
		{
			this.Insert( 0, item );
		}

      /// <summary>
      /// Put the item into the queue
      /// </summary>
      /// <param name="item">Item being queued</param>
		public void EnqueueAtTail( T item )
		{
			this.Add( item );
		}

      /// <summary>
      /// Remove the item from the queue
      /// </summary>
      /// <returns>Whatever was at the front of the queue</returns>
		public T DequeueAtHead()
		{
         // Default is null
         if( this.Count == 0 )
         {
				return default(T); 
         }

			T item = this[0];
			this.RemoveAt( 0 );
			return item;
		}

      /// <summary>
      /// Remove the item from the queue
      /// </summary>
      /// <returns>Whatever was at the back of the queue</returns>
		public T DequeueAtTail()
		{
         if( this.Count == 0 )
         {
				return default(T); 
         }

			T item = this[ this.Count - 1 ];
			this.RemoveAt( this.Count - 1 );
			return item;
		}
	}

   /// <summary>
   /// Class to reference popups
   /// </summary>
   [System.Serializable]
   public class PopupType
   {
      #region Serialized fields
      
      [SerializeField] Popup  m_popupPrefab;
      [SerializeField] string m_resourceName;
      
      #endregion

      #region Members

      // The popup ID to reference
      [SerializeField] string m_popupID = string.Empty;

      #endregion

      #region Properties
      
      public string PopupID
      {
         get { return m_popupID; }
      }

      public Popup Prefab
      {
         get{ return m_popupPrefab;       }
         set{ m_popupPrefab = value;      }
      }

      public string ResourceName
      {
         get { return m_resourceName;   }
         set { m_resourceName = value;  }
      }

      #endregion

      /// <summary>
      /// Create a popup instance
      /// </summary>
      /// <returns>popup instance</returns>
      public Popup Create()
      {         
			Object prefab = AssetBundles.LoadResource(m_resourceName,AssetBundles.GetAssetBundleRef(eAssetBundleType.RESOURCES),typeof(GameObject));
			Debug.Log("m_resourceName     " + m_resourceName);
            if (prefab!=null)
            {
                GameObject instance = Instantiate(prefab) as GameObject;

                Debug.Log(BackKeyEnums.m_menuState + "------------Create Pop ---------" +BackKeyEnums.m_prevPopMenu);
                if(BackKeyEnums.m_prevPopMenu==menuState.NONE)
                {
                    BackKeyEnums.m_prevPopMenu = BackKeyEnums.m_menuState;
                    BackKeyEnums.m_menuState = menuState.POP_SCREEN;
                    BackKeyEnums.m_IsPopupActive = true;
                }
                BackKeyEnums.setPopUpState(m_popupID, true);
                return instance.GetComponent<Popup>();
            }

            return null;
      }
   }

	/// <summary>
	/// KVP to store the popup configuration
	/// </summary>
	public class PopupDetails
	{
      /// <summary>
      /// Store a button's configuration
      /// </summary>
      public class Button
      {
         public System.Action FunctionCallback = null;	
         public string        Text             = string.Empty;
      }

		public string Title     = string.Empty;
		public string Body      = string.Empty; 
      public string ImageName = string.Empty;

      public List< Button > Buttons = new List< Button >();

      public string PopupOverride = string.Empty; 
	}

	public class PopupMessageDebug
	{
		static string tag = "PopupMessage - ";
		[System.Diagnostics.Conditional( "POPUP_MESSAGE_DEBUG" )]
		public static void Log( string msg )
		{
			Debug.Log( tag + msg );
		}
	}
   #endregion
   
   #region +Serialized fields

   [SerializeField] GameObject m_popupBackgroundPrefab = null;
   [SerializeField] List<PopupType> m_popupTypes = new List<PopupType>();
   [SerializeField] float m_fadeTime = 0.2f;

   #endregion

   #region Data

   private GameObject m_popupBackgroundInstance = null;
   /// <summary>
   /// Index 0 is the next popup to show; a popup pushed aside by one shown on top goes back to
   /// index 0 so it returns first.
   /// </summary>
   private PopupQueue< Popup > m_popupMessages = new PopupQueue< Popup >(); // Queue to hold multiple popups
   
   Popup m_currentPopupMessage = null;  // Current message visible on screen
   
   /// <summary>
   /// Only set from a non-zero scale in MoveToNextPopup, so stacking one pausing popup over another
   /// still restores the running speed.
   /// </summary>
   float m_prevTimescale = 0.0f; // Hold the last non-zero time scale

   Vector3 m_popupLocalScale = new Vector3(1, 1, 1);
   /// <summary>
   /// Backdrop size in UI-camera units, large enough to cover the screen behind every popup.
   /// </summary>
   Vector3 m_popupBGLocalScale = new Vector3 ( 1336 , 820 , 1 );
   /// <summary>
   /// The negative z keeps the backdrop on its own depth behind the popup, whose z stays at zero.
   /// </summary>
   Vector3 m_popupBGLocalPosition = new Vector3( 0.0f, 0.0f, -500f );

   /// <summary>
   /// Real time is tracked by hand because the fade must still run while Time.timeScale is zero.
   /// </summary>
   float m_lastFrameTime = 0.0f;
   float m_deltaTime     = 0.0f;

   #endregion

   #region Fading
   enum FadeState
   {
      None = 0,
      FadingIn,
      FadingOut
   }

   private FadeState m_fadeState = FadeState.None;
   private float m_fadeTimer = 0.0f;
   private UIWidget m_backgroundWidget = null;
   private Color m_fadeDelta = Color.clear;
   private Color m_targetColour = Color.clear;
   #endregion
	public static bool m_ISRestoreCall= false;
   #region Properties

   public Camera UICam
   {
      get
      {
         if( FrontendManager.Instance != null )
         {
            return FrontendManager.Instance.NGUICamera.camera;
         }
         
         // Fallback when no FrontendManager exists: the first camera found on the "NGUI" layer;
         // null if that layer or camera is missing.
         Camera[] cameras = GameObject.FindObjectsOfType( typeof(Camera) ) as Camera[];
         int nguiLayer    = LayerMask.NameToLayer( "NGUI" );
         if(( cameras != null ) && ( cameras.Length > 0 ))
         {
            foreach( Camera camera in cameras )
            {
               if( camera.gameObject.layer == nguiLayer )
               {
                  return camera;
               }
            }
         }
         
         return null;
      }
   }

   static PopupManager m_instance = null;
   public static PopupManager Instance
   {
      get{ return m_instance; }
   }

   public Color CurrentBGCol
   {
      get
      {
         if( m_popupBackgroundInstance != null )
         {
            return m_popupBackgroundInstance.GetComponent< UIWidget >().color;
         }

         return new Color( 0.0f, 0.0f, 0.0f, 0.0f );
      }
   }

   public List<PopupType> PopupTypes
   {
      get{ return m_popupTypes; }
   }

   #endregion

   /// <summary>
   /// Initialise the PopupManager
   /// </summary>
	public void Start()
	{
      // Instance stays null until Start, so Popup.Close before then does nothing with the manager.
      m_instance = this;
      m_deltaTime = m_lastFrameTime = Time.realtimeSinceStartup;
   }

   /// <summary>
   /// Pops popups
   /// </summary>
	public void Update()
	{
		// Android's back key comes as Escape; the screen or popup whose state matches acts on it.
		if( Input.GetKeyDown( KeyCode.Escape ) ) BackKeyEnums.m_exitBackKey = true;

		// Queued popups are shown one per frame, and only once no popup is current.
		if( ( m_currentPopupMessage == null ) && ( m_popupMessages.Count > 0 ) )
		{
			MoveToNextPopup();
		}

      // The first frame's delta is measured against Start, so a long load can make one fade step
      // jump straight to its end.
      m_deltaTime     = Time.realtimeSinceStartup - m_lastFrameTime;
      m_lastFrameTime = Time.realtimeSinceStartup;

      UpdateFade();

      // Keeps back-key state in step once the last popup is gone.
      if (m_currentPopupMessage == null && BackKeyEnums.m_IsPopupActive)
          BackKeyEnums.ResetPop();
	}

   /// <summary>
   /// Show the next popup in the queue
   /// </summary>
	private void MoveToNextPopup()
	{
      // DequeueAtHead returns null on an empty queue, which leaves nothing current.
      m_currentPopupMessage = m_popupMessages.DequeueAtHead();
      if( m_currentPopupMessage != null )
      {
         // Check that we can show it
         if( SetupPopup( m_currentPopupMessage ) )
         {
            m_currentPopupMessage.gameObject.SetActive( true );
            m_currentPopupMessage.Open();

			BackKeyEnums.setPopUpState(m_currentPopupMessage.PopupID, true);
            // Save the current timescale to restore when message is dismissed
            if( Time.timeScale != 0.0f )
            {
               m_prevTimescale = Time.timeScale;
            }

            if( m_currentPopupMessage.DoesPauseGame )
            {
               Time.timeScale = 0.0f;	// PAUSE!
            }

            Utilities.RefreshPanels( m_currentPopupMessage.gameObject );

            // Fade in the BG
            FadeBGIn( m_currentPopupMessage, CurrentBGCol );
         }
         else
         {
            // SetupPopup has already put the popup back at the tail, so it is retried on a later
            // frame.
            m_currentPopupMessage = null;
         }
      }
	}

	public bool Active
	{
		get { return m_currentPopupMessage != null; }
	}

   /// <summary>
   /// Set up popup type.
   /// </summary>
   /// <param name="popupTypeID">Popup type to instantiate.</param>
   public Popup CreatePopUpMessage( string popupTypeID )
   {
      return CreatePopUpMessage ( popupTypeID, false );
   }

   /// <summary>
   /// Set up the popup type
   /// </summary>
   /// <param name="popupTypeID">ID to use</param>
   /// <param name="showOnTop">Whether or not to show it on top of the current popup, if any</param>
   /// <returns></returns>
   public Popup CreatePopUpMessage( string popupTypeID, bool showOnTop )
   {
      PopupType type = FindPopupType( popupTypeID );
      if( type != null )
      {
         Popup newPopup = type.Create();
         if( newPopup != null )
         {
            // Give this popup its ID - used to find the callback later
            newPopup.PopupID = popupTypeID;

            // Check to see if the background is set up and create it if not
            if( m_popupBackgroundInstance == null )
            {
               // The backdrop is built once and shared by every popup until it fades out.
               BuildBG( newPopup );
            }

            // Kept inactive so a queued popup is not seen before its turn.
            newPopup.gameObject.SetActive( false ); // Popups are created on the fly and moved about, so keep the deactivated until we queue the popup
            if (showOnTop)
            {
               // Set it up first
               SetupPopup( newPopup );

               if( m_currentPopupMessage != null )
               {
                  m_currentPopupMessage.gameObject.SetActive( false );
					
                  // The displaced popup goes to the head so it shows again as soon as this one
                  // closes.
                  m_popupMessages.EnqueueAtHead( m_currentPopupMessage );  // Save the current popup to queue
               }

               // Show the popup, as we know the current one is not yet active
               m_currentPopupMessage = newPopup;

               // Show it at once
               m_currentPopupMessage.gameObject.SetActive( true );  // Make sure it is visible
               m_currentPopupMessage.Open();

               // Save the current timescale to restore when message is dismissed
               if( Time.timeScale != 0.0f ) m_prevTimescale = Time.timeScale;
               if( m_currentPopupMessage.DoesPauseGame )
               {
                  Time.timeScale = 0.0f;	// PAUSE!
               }

               // Fade in the BG
               FadeBGIn( m_currentPopupMessage, CurrentBGCol );
            }
            else
            {
               // Queue the popup
               m_popupMessages.EnqueueAtTail( newPopup );
            }

            AnalyticsManager.Instance.LogEvent< GAME_PopupViewed >( new GAME_PopupViewed { MessageID = popupTypeID } );
            return newPopup;
         }
      }

      // Reached both when the ID is unknown and when the prefab fails to load.
      DebugUtils.Assert ( false, string.Format( "PopupType with ID {0} does not exist in the PopupManager", popupTypeID ), false, false );

      return null;
   }

   /// <summary>
   /// Close the current popup
   /// </summary>
   public void ClosePopupMessage( Popup popupToClose )
   {
        m_ISRestoreCall = false;
        // Closing works for queued popups as well as the one on screen.
        if (m_popupMessages.Contains( popupToClose ))
        {
        	m_popupMessages.Remove( popupToClose );    // If the popup is in the queue remove it
        }
      
      Destroy( popupToClose.gameObject );
      if( popupToClose == m_currentPopupMessage )
      {
         m_currentPopupMessage = null;
         // Only closing the popup on screen restores the saved scale; a queued one never paused.
         Time.timeScale = m_prevTimescale;
      }

      // The backdrop only fades out once nothing is waiting in the queue.
      DestroyBGIfNotNeeded();
   }

   /// <summary>
   /// Close all the popups that are shown
   /// </summary>
   public void CloseAllPopupMessages()
   {
      // Only the popup on screen is closed; queued popups stay, so the backdrop survives while any
      // remain.
      if( m_currentPopupMessage != null )
      {
         ClosePopupMessage ( m_currentPopupMessage );
      }

      DestroyBGIfNotNeeded();
   }

   public bool IsPopupAlreadyQueued ( string popupID )
   {
      if( ( m_currentPopupMessage != null ) && ( m_currentPopupMessage.PopupID == popupID ) )
      {
         return true;
      }

      for( int i = 0; i < m_popupMessages.Count; ++i )
      {
         if( m_popupMessages[ i ].PopupID == popupID )
         {
            return true;
         }
      }

      return false;
   }
   #region Private

   /// <summary>
   /// Find the right popup type from the list of popup types.
   /// </summary>
   /// <param name="popupID">ID of the popup to search for.</param>
   /// <returns>PopupType which matches the ID or null if not found.</returns>
   private PopupType FindPopupType( string popupID )
   {
      // Search for the popup type
      for( int i = 0; i < m_popupTypes.Count; i++ )
      {
         if( m_popupTypes[ i ].PopupID == popupID )
         {
            return m_popupTypes[ i ];
         }
      }

      // Returned if the type wasn't found
      return null;
   }

   private bool SetupPopup( Popup newPopup )
   {
      // On success the popup is left active and parented under the UI camera.
      bool hasCorrectlyQueuedPopup = false;

      // Look for the UI camera
      Camera UICamera  = null;
      UICamera = this.UICam;

      // If there is a UI camera, place the popup under it
      if( UICamera != null )
      {
         GameObject rootGO = newPopup.gameObject;
         rootGO.SetActive( true );
         // Lets child components clear state left over from an earlier showing.
         rootGO.BroadcastMessage( "Reset", SendMessageOptions.DontRequireReceiver );

         Transform newTransform = rootGO.transform;
         newTransform.parent = UICamera.transform;
         newTransform.localPosition = newPopup.LocalPosition;
         newTransform.localScale = m_popupLocalScale;
		   
         UIAnchor [] anchors = rootGO.GetComponentsInChildren< UIAnchor >();
         for (int i = 0; i < anchors.Length; ++i)
         {
            // Anchors have to follow the UI camera found at show time, not the one set in the
            // prefab.
            anchors [ i ].uiCamera = UICamera;
         }

         hasCorrectlyQueuedPopup = true;
      }
      else
      {
         // Put it back into the queue
         m_popupMessages.EnqueueAtTail( newPopup );
      }

      return hasCorrectlyQueuedPopup;
   }

   /// <summary>
   /// Build the popup background
   /// </summary>
   /// <param name="popup">The popup the background is instantiated for</param>
   private void BuildBG( Popup popup )
   {
      m_popupBackgroundInstance = Instantiate( m_popupBackgroundPrefab ) as GameObject;

      Camera UICamera = this.UICam;
      if( UICamera != null )
      {
         Transform newTransform = m_popupBackgroundInstance.transform;
         newTransform.parent = UICamera.transform;
         newTransform.localPosition = m_popupBGLocalPosition;
         newTransform.localScale = m_popupBGLocalScale;
		
         UIAnchor [] anchors = m_popupBackgroundInstance.GetComponentsInChildren< UIAnchor >();
         for (int i = 0; i < anchors.Length; ++i)
         {
            anchors [ i ].uiCamera = UICamera;
         }
      }

      UIWidget backgroundWidget = m_popupBackgroundInstance.GetComponent< UIWidget >();
      backgroundWidget.color = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
   }

   /// <summary>
   /// Destroy the popup background if no popups are queued
   /// </summary>
   private void DestroyBGIfNotNeeded()
   {
      if( m_popupMessages.Count == 0)
      {
         FadeBGOut();
      }
   }

   /// <summary>
   /// Fade the background in, based on the state
   /// </summary>
   /// <param name="owner">Owner of the background</param>
   /// <param name="start">Start the fade from this colour</param>
   private void FadeBGIn( Popup owner, Color start )
   {
      if( m_popupBackgroundInstance != null )
      {
         // If not already active start at 0
         if( m_fadeState == FadeState.None )
         {
            m_fadeTimer = 0.0f;
         }

         m_fadeState = FadeState.FadingIn;

         // Store the background instance for the duration of the fade
         m_backgroundWidget = m_popupBackgroundInstance.GetComponent< UIWidget >();
         m_targetColour = owner.BGColor;
         // Per-second colour step, e.g. going from clear to alpha 0.75 over 0.2 s gives 3.75 alpha
         // per second.
         m_fadeDelta = ( m_targetColour - start ) / m_fadeTime;

         m_backgroundWidget.color = start;
      }
   }

   /// <summary>
   /// Fade the background out, based on the state.
   /// </summary>
   private void FadeBGOut()
   {
      if( m_popupBackgroundInstance != null )
      {
         // If not already active start at time
         if( m_fadeState == FadeState.None )
         {
            m_fadeTimer = m_fadeTimer;
         }

         m_fadeState = FadeState.FadingOut;

         // Store the background instance for the duration of the fade
         m_backgroundWidget = m_popupBackgroundInstance.GetComponent< UIWidget >();
         Color start = m_backgroundWidget.color;
         m_targetColour = start;
         m_targetColour.a = 0.0f;  // Fading out so target is 0
         // The step is relative to the current colour, so a fade-out that starts mid fade-in still
         // reaches alpha 0 as the timer winds down.
         m_fadeDelta = ( m_targetColour - start ) / m_fadeTime;
      }
   }

   /// <summary>
   /// Update the fade colours
   /// </summary>
   private void UpdateFade()
   {
      switch( m_fadeState )
      {
         case FadeState.FadingIn:
         {
           
               // The step uses real time, so it runs while the game is paused.
               m_backgroundWidget.color += m_fadeDelta * m_deltaTime;
               m_fadeTimer += m_deltaTime;

               // Snapping to the target removes any overshoot from the last frame's step.
               if( m_fadeTimer >= m_fadeTime )
               {
                  m_backgroundWidget.color = m_targetColour;
                  m_fadeState = FadeState.None;
               }
      
         }
         break;

         case FadeState.FadingOut:
         {
            // The timer counts down from wherever the fade-in left it, so a short fade-in gives a
            // short fade-out.
            m_fadeTimer -= m_deltaTime;
            m_backgroundWidget.color += m_fadeDelta * m_deltaTime;

            if( m_fadeTimer <= 0.0f )
            {
               m_backgroundWidget.color = m_targetColour;

               // Release the ref
               m_backgroundWidget = null;

               // Destroy the widget
               Destroy( m_popupBackgroundInstance );
               m_popupBackgroundInstance = null;

               // Stop the update
               m_fadeState = FadeState.None;
            }
         }
         break;
      }
   }

   #endregion
}
