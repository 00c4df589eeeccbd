/*
 * Holds an installed flag and a game data string for a user.
 */
namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class UserGameDTO
    {
        public bool Installed { get; set; }
        public string GameData { get; set; }
    }
}
