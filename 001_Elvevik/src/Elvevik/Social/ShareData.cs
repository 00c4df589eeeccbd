/*
 * Holds the text and image settings for one share action, with one property per channel, and every
 * property simply reads or writes its backing field. Together with the class's Serializable
 * attribute, the SerializeField fields let Unity save and edit these values on an asset or
 * component. The image path, the local-image flag and the invite flag are set only at runtime.
 */
using UnityEngine;
namespace Elvevik.Social{
    [System.Serializable]
    public class ShareData{

        [SerializeField]
        private string m_id;
        public string ID{
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Stored exactly as given; nothing in this class ties it to which of the channel texts
        /// below are filled in.
        /// </summary>
        [SerializeField]
        private SocialMethod m_supportedShareTypes;
        public SocialMethod SupportedShareTypes
        {
            get { return m_supportedShareTypes; }
            set { m_supportedShareTypes = value; }
        }

        [SerializeField]
        private string m_facebookHeader;
        public string FacebookHeader
        {
            get { return m_facebookHeader; }
            set { m_facebookHeader = value; }
        }

        [SerializeField]
        private string m_facebookBody;
        public string FacebookBody
        {
            get { return m_facebookBody; }
            set { m_facebookBody = value; }
        }

        [SerializeField]
        private string m_twitterBody;
        public string TwitterBody
        {
            get { return m_twitterBody; }
            set { m_twitterBody = value; }
        }

        [SerializeField]
        private string m_emailHeader;
        public string EmailHeader
        {
            get { return m_emailHeader; }
            set { m_emailHeader = value; }
        }

        [SerializeField]
        private string m_emailBody;
        public string EmailBody
        {
            get { return m_emailBody; }
            set { m_emailBody = value; }
        }

        [SerializeField]
        private string m_iMessageBody;

        public string IMessageBody
        {
            get { return m_iMessageBody; }
            set { m_iMessageBody = value; }
        }

        /// <summary>
        /// Only a stored flag: this class neither loads an image nor checks that ImagePath is set
        /// when this is true.
        /// </summary>
        [SerializeField]
        private bool m_needsImage;
        public bool NeedsImage
        {
            get { return m_needsImage; }
            set { m_needsImage = value; }
        }

        /// <summary>
        /// Private and not marked SerializeField, so Unity leaves this field and m_isImageLocal out
        /// of saved data.
        /// </summary>
        private string m_imagePath;
        public string ImagePath
        {
            get { return m_imagePath; }
            set { m_imagePath = value; }
        }

        private bool m_isImageLocal;
        public bool IsImageLocal
        {
            get { return m_isImageLocal; }
            set { m_isImageLocal = value; }
        }


        /// <summary>
        /// An auto-property without SerializeField, so Unity does not save its hidden backing field
        /// with the other settings.
        /// </summary>
        public bool isInvite{
            get;set;
        }

        
    }
}
