/*
 * Reports a sent gift's id, its receiver and a notified flag.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class GiftSendResponse
    {
        public long Id { get; set; }
        public string Receiver { get; set; }
        public bool Notified { get; set; }
    }
}
