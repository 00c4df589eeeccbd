using System.Collections.Generic;
using MobileGameServices.DtoModels;
using RestSharp;

namespace Elvevik.MGS.MGSClient
{
    public class MGSFriends
    {
        private readonly MGS m_mgs;

        internal MGSFriends(MGS mgs)
        {
            m_mgs = mgs;
        }

        /// <summary>
        /// The players the user is friends with on Facebook, as named at log-in by either side.
        /// </summary>
        public void GetFriends(MGSRequestCallback<List<UserDTO>> callback)
        {
            m_mgs.Send(new RestRequest("friends", Method.GET), null, callback);
        }
    }
}
