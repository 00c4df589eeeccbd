/*
 * Lists the gift ids that a claim request refers to.
 */
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class GiftClaimRequest
    {
        public List<long> m_claimGiftIds { get; set; }
    }
}
