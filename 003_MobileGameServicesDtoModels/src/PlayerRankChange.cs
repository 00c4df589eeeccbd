/*
 * Holds a rank change as a double delta and resulting score.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class PlayerRankChange
    {
        public double Delta { get; set; }
        public double ResultScore { get; set; }
    }
}
