using UnityEngine;
using System;

/// <summary>
/// Popup with an accept and a reject button, optionally showing a secondary image.
/// </summary>
public class TwoButtonPopup : Popup
{
	//From unity inspector
	[SerializeField]
	private UILabelLocalised		m_popupTitle = null;
	[SerializeField]
	private UILabelLocalised		m_popupBody = null;
	[SerializeField]
	private UILabelLocalised		m_imagePopupTitle = null;
	[SerializeField]
	private UILabelLocalised		m_imagePopupBody = null;
	[SerializeField]
	private UILabelLocalised		m_acceptButton = null;
	[SerializeField]
	private UILabelLocalised		m_rejectButton = null;
	[SerializeField]
	private string					m_acceptButtonID = string.Empty;
	[SerializeField]
	private string					m_rejectButtonID = string.Empty;

	// Allow specification of a secondary image on popup
	[SerializeField]
	private GameObject				m_popupWithImageRoot = null;

	[SerializeField]
	private GameObject				m_popupNoImageRoot = null;

	[SerializeField]
	private UISprite				m_popupImage = null;

	[SerializeField]
	private DisplayMode				m_displayMode = DisplayMode.NoImage;
	/// <summary>
	/// Specify if we display a secondary image or not
	/// </summary>
	public enum DisplayMode
	{
		NoImage = 0,
		Image	= 1
	}

	// Popup Localised string ID's
	private string popupTitleID = string.Empty;
	private string popupBodyID = string.Empty;

	public System.Action OnSuccess;
	public System.Action OnReject;
	
	/// <summary>
	/// ID to Show as Title of the Popup
	/// </summary>
	public string TitleID
	{
		get
		{
			return popupTitleID;
		}
		
		set
		{
			popupTitleID = value;
			// Both title labels get the ID, so switching display mode later shows the same title
			// without setting it again.
			m_popupTitle.TextID = value;

			if (m_imagePopupTitle != null)
			{
				m_imagePopupTitle.TextID = value;
			}
		}
	}
	
	/// <summary>
	/// ID to Show as Body the Popup
	/// </summary>
	public string BodyID
	{
		get
		{
			return popupBodyID;
		}
		
		set
		{
			popupBodyID = value;
			// Shared with the body so both the plain and image layouts stay in step; a later
			// FormatBody must run after this.
			UpdateBody();
		}
	}
	
	/// <summary>
	/// ID to Show as TextLabel For Accept Button
	/// </summary>
	public string AcceptButton
	{
		get
		{
			return m_acceptButtonID;
		}
		
		set
		{
			m_acceptButtonID = value;
			m_acceptButton.TextID = value;
		}
	}
	
	/// <summary>
	/// ID to Show as TextLabel For Deny Button
	/// </summary>
	public string RejectButton
	{
		get
		{
			return m_rejectButtonID;
		}
			
		set
		{
			m_rejectButtonID = value;
			m_rejectButton.TextID = value;
		}
	}

	/// <summary>
	/// Sprite name of the secondary image; setting it switches the display mode
	/// </summary>
	public string Image
	{
		get
		{
			if (m_popupImage != null)
			{
				return m_popupImage.spriteName;
			}

			return string.Empty;
		}
		set
		{
			if (m_popupImage != null)
			{
				m_popupImage.spriteName = value;
			}

			// Only null selects the plain layout, so an empty string still switches to the image
			// layout with a blank sprite.
			PopupDisplayMode = (value != null) ? DisplayMode.Image : DisplayMode.NoImage;
		}
	}

	/// <summary>
	/// How to show the given popup
	/// </summary>
	public DisplayMode PopupDisplayMode
	{
		get
		{
			return m_displayMode;
		}
		set
		{
			m_displayMode = value;
			UpdatePopupMode();
		}
	}

	//Called overloading virtual Open in Popup class from Window Class
	public override void Open ()
	{
		// Runs first so the right root is active before labels are set and the base class opens
		// the window.
		UpdatePopupMode();
		//Set the LocalisedText Ids in Ui Label
		m_popupTitle.TextID = popupTitleID;
		m_acceptButton.TextID = m_acceptButtonID;
		m_rejectButton.TextID = m_rejectButtonID;
		
		//propagate the upwards call
		base.Open();
	}

	private void UpdateBody()
	{
		m_popupBody.TextID = popupBodyID;

		if( m_imagePopupBody != null )
		{
			m_imagePopupBody.TextID = popupBodyID;
		}
	}

	/// <summary>
	/// Formats both body labels with the same arguments, so their placeholders should match.
	/// </summary>
	public void FormatBody(params object[] args)
	{
		m_popupBody.Format(args);
		
		if(m_imagePopupBody != null)
		{
			m_imagePopupBody.Format(args);
		}
	}
	
	/// <summary>
	/// Determining the state of addtional image and its value to be displayed
	/// </summary>
	private void UpdatePopupMode()
	{
		switch(m_displayMode)
		{
		case DisplayMode.Image:
			if (m_popupNoImageRoot != null)
			{
				m_popupNoImageRoot.SetActive(false);
			}
			if (m_popupWithImageRoot != null)
			{
				m_popupWithImageRoot.SetActive(true);
			}
			break;
		case DisplayMode.NoImage:
			if (m_popupNoImageRoot != null)
			{
				m_popupNoImageRoot.SetActive(true);
			}
			if (m_popupWithImageRoot != null)
			{
				m_popupWithImageRoot.SetActive(false);
			}
			break;
		}
	}
	
	//called from 2-btn popup yes button
	private void OnYesClicked(GameObject button)
	{
		// Callbacks run before analytics and before the popup closes, so a handler still sees it
		// open.
		if (OnSuccess != null )
		{
			OnSuccess();
		}

		AnalyticsCarrier.HandlePopupResponse(GetType(), this.BodyID, m_acceptButtonID);
		HandleYesResponse();
	}

	//called from 2-btn popup no button
	private void OnNoClicked(GameObject button)
	{
		if(OnReject != null)
		{
			OnReject();
		}

		AnalyticsCarrier.HandlePopupResponse(GetType(), this.BodyID, m_rejectButtonID);
		HandleNoResponse();
	}

	//called Virtually from Yes Response
	protected virtual void HandleYesResponse()
	{
		Close();
	}

	//called virtually from No Response
	protected virtual void HandleNoResponse()
	{
		Close();
	}
}
