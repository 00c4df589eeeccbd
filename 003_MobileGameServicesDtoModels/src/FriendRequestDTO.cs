/*
 * Describes a friend request between an owner and a target user, each given as id and profile,
 * with its state and last update time.
 */
using System;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class FriendRequestDTO
    {
        public enum RequestState { Pending, Canceled, Declined }

        public int OwnerId { get; set; }
        public LimitedUserDTO Owner { get; set; }
        public int TargetUserId { get; set; }
        public LimitedUserDTO TargetUser { get; set; }
        public RequestState State { get; set; }
        public DateTime UpdateTime { get; set; }
    }
}
