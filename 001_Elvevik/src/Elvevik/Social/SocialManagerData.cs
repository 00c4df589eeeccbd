using System.Collections.Generic;
using UnityEngine;

namespace Elvevik.Social
{
    /// <summary>
    /// The shares and invites the game offers, looked up by ShareData.ID.
    /// </summary>
    public class SocialManagerData : ScriptableObject
    {
        [SerializeField]
        private List<ShareData> m_shares = new List<ShareData>();

        public List<ShareData> Shares
        {
            get { return m_shares; }
        }
    }
}
