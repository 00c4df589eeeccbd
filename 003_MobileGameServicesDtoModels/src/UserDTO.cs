/*
 * Declares the user platform types and extends LimitedUserDTO with a creation date, game data and
 * a gift-request flag.
 */
using System;

namespace MobileGameServices.DtoModels
{
    public enum UserType
    {
        FaceBook,
        GooglePlus,
        Anonymous
    }

    [DTOSerializable]
    public class UserDTO : LimitedUserDTO
    {
        public DateTime DateCreated { get; set; }
        public UserGameDTO GameData { get; set; }
        public bool RequestedGifts { get; set; }
    }
}
