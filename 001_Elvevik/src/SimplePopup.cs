/*
 * A Popup that fills localised title, body and OK-button labels and an optional sprite, and
 * switches between a plain body layout and an image layout. Every body setter and FormatBody write
 * to both the plain and the image-variant body label, so the text is right in either mode. Open
 * applies the display mode before the base Open runs, and both button handlers end in Close.
 */
using UnityEngine;

public class SimplePopup : Popup 
{
   public enum DisplayMode
   {
      NoImage = 0,
      Image
   }
   #region Serialized fields

   [SerializeField] UILabelLocalised m_titleLabel          = null;
   [SerializeField] UILabelLocalised m_bodyLabel           = null;
   [SerializeField] UILabelLocalised m_bodyImageLabel      = null;
   [SerializeField] UISprite         m_popupImage          = null;

	[SerializeField] UILabelLocalised m_okBtnLabel          = null;
   [SerializeField] GameObject m_okBtnRoot                 = null;
   
   [SerializeField] DisplayMode m_displayMode = DisplayMode.NoImage;

   #endregion

   public string Title
   {
      get { return m_titleLabel.Text; }
      // The setter writes TextID while the getter reads Text, so the two touch different members
      // of the label.
      set { m_titleLabel.TextID = value; }
   }

   public string Body
   {
      get { return m_bodyLabel.Text; }
      set 
      { 
         // Body sets the TextID on both labels, while BodyText below sets Text directly.
         m_bodyLabel.TextID = value;

         // Update the image variant's body, if it exists
         if( m_bodyImageLabel != null )
         {
            m_bodyImageLabel.TextID = value;
         }
      }
   }

   public string BodyText
   {
      get { return m_bodyLabel.Text; }
      set 
      { 
         m_bodyLabel.Text = value;

         // Update the image variant's body, if it exists
         if( m_bodyImageLabel != null )
         {
            m_bodyImageLabel.Text = value;
         }
      }
   }

   public string Image
   {
      get { return m_popupImage.spriteName; }
      set 
      {   
         if ( m_popupImage != null )
         {
            m_popupImage.spriteName = value;
         }
      }  
   }

   public DisplayMode PopupDisplayMode
   {
      set 
      { 
         m_displayMode = value;
         // Setting the mode applies it at once, so a change after Open shows without reopening the
         // popup.
         UpdateMode();
      } 
      get { return m_displayMode; }
   }

   public string AcceptButton
   {
      get { return m_okBtnLabel.TextID; }
      set { m_okBtnLabel.TextID = value; }
   }

   public override void Open ()
   {
      // PopupManager calls Open only after activating the popup, so the labels are already live
      // when UpdateMode toggles them.
      UpdateMode();
      base.Open ();
   }

   #region +API

   /// <summary>
   /// Set the format of the body text.
   /// </summary>
   /// <param name="args">Substitutions</param>
   public void FormatBody( params object[] args )
   {
      // The same arguments go to both labels, so switching mode later still shows the formatted
      // text.
      m_bodyLabel.Format( args );

      // Update the image variant's body, if it exists
      if( m_bodyImageLabel != null )
      {
         m_bodyImageLabel.Format( args );
      }
   }

   /// <summary>
   /// Toggle the visibility of the accepr button.
   /// </summary>
   /// <param name="enabled">If true, show it - otherwise hide it</param>
   public void EnableAcceptButton( bool enabled )
   {
      if( m_okBtnRoot != null )
      {
         // With no root assigned, the call does nothing.
         m_okBtnRoot.SetActive( enabled );
      }
   }
   #endregion

   #region Private

   /// <summary>
   /// Update the display mode
   /// </summary>
   private void UpdateMode()
   {
      // m_bodyLabel is always used, while the image label and sprite are each skipped when null.
      switch( m_displayMode )
      {
         case DisplayMode.Image:
         {
            m_bodyLabel.Enabled = false;
            if ( m_bodyImageLabel != null )
            {
               m_bodyImageLabel.Enabled = true;
            }

            if ( m_popupImage != null )
            {
               m_popupImage.enabled = true;
            }
         }
         break;

         case DisplayMode.NoImage:
         {
            m_bodyLabel.Enabled = true;
            if ( m_bodyImageLabel != null )
            {
               m_bodyImageLabel.Enabled = false;
            }

            if ( m_popupImage != null )
            {
               m_popupImage.enabled = false;
            }
         }
         break;
      }
   }

   private void OnOkClicked ( GameObject button )
   {
      // Close invokes OnClosed, then PopupManager destroys the popup and, if it was the current
      // one, restores the saved time scale.
      Close();
   }

   private void OnCloseClicked( GameObject button )
   {
      Close();
   }
   #endregion
}
