/*
 * Carries a user's id, platform ids, display name, avatar URL and platform type; UserDTO extends
 * it.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class LimitedUserDTO
    {
        public int Id { get; set; }
        public string FacebookID { get; set; }
        public string GCID { get; set; }
        public string DisplayName { get; set; }
        public string AvatarURL { get; set; }
        public UserType PlatformType { get; set; }
    }
}
