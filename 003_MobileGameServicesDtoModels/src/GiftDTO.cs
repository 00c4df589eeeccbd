/*
 * Defines the gift models: a shared base with name, request data, an optional validity window,
 * type and category. GiftDTO extends it with receiver strings, and GiftDetails extends it with id,
 * sender and creation time.
 */
using System;
using System.Collections.Generic;

namespace MobileGameServices.DtoModels
{
    public enum GiftType
    {
        Gift,
        RequestForGift
    }

    [DTOSerializable]
    public class GiftDTOBase
    {
        public string GiftName { get; set; }
        public string RequestData { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public GiftType GiftType { get; set; }
        public string Category { get; set; }
    }

    [DTOSerializable]
    public class GiftDTO : GiftDTOBase
    {
        public List<string> Receivers { get; set; }
    }

    [DTOSerializable]
    public class GiftDetails : GiftDTOBase
    {
        public long Id { get; set; }
        public LimitedUserDTO Sender { get; set; }
        public int SenderId { get; set; }
        public DateTime Created { get; set; }
    }
}
