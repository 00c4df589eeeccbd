/*
 * Fills the base class's type-to-writer map with 20 entries. Each entry casts the incoming object
 * to its type and calls that type's static serializer with embedType false, so Serialize returns a
 * bare JSON value without a leading type key. DTOSerializerBase matches on exact runtime type, so
 * GiftDTOBase, GiftDTO and GiftDetails each get their own entry. A GiftDTO goes to
 * GiftDTOSerializer and gains its Receivers array, while a plain GiftDTOBase gets only the shared
 * gift fields.
 */
using MobileGameServices.DtoModels;

namespace MobileGameServices.Serializer
{
    public class GeneratedSerializer : DTOSerializerBase
    {
        public GeneratedSerializer()
        {
            // The cast can't fail here, because the base class invokes this writer only for an
            // object whose GetType equals ChallengeDTO.
            RegisterType<ChallengeDTO>((obj, sb) => ChallengeDTOSerializer.Serialize((ChallengeDTO)obj, sb, false));
            RegisterType<ChallengeCreateRequest>((obj, sb) => ChallengeCreateRequestSerializer.Serialize((ChallengeCreateRequest)obj, sb, false));
            RegisterType<ChallengeTurnDTO>((obj, sb) => ChallengeTurnDTOSerializer.Serialize((ChallengeTurnDTO)obj, sb, false));
            RegisterType<ChallengeResultDTO>((obj, sb) => ChallengeResultDTOSerializer.Serialize((ChallengeResultDTO)obj, sb, false));
            RegisterType<ChallengeParticipantDTO>((obj, sb) => ChallengeParticipantDTOSerializer.Serialize((ChallengeParticipantDTO)obj, sb, false));
            RegisterType<PlayerRankChange>((obj, sb) => PlayerRankChangeSerializer.Serialize((PlayerRankChange)obj, sb, false));
            RegisterType<FriendRequestDTO>((obj, sb) => FriendRequestDTOSerializer.Serialize((FriendRequestDTO)obj, sb, false));
            // Registration happens once per instance, in the constructor. Listing a type a second
            // time would throw from Dictionary.Add as soon as the serializer is constructed.
            RegisterType<GiftDTOBase>((obj, sb) => GiftDTOBaseSerializer.Serialize((GiftDTOBase)obj, sb, false));
            RegisterType<GiftDTO>((obj, sb) => GiftDTOSerializer.Serialize((GiftDTO)obj, sb, false));
            RegisterType<GiftDetails>((obj, sb) => GiftDetailsSerializer.Serialize((GiftDetails)obj, sb, false));
            RegisterType<GiftSendResponse>((obj, sb) => GiftSendResponseSerializer.Serialize((GiftSendResponse)obj, sb, false));
            RegisterType<GiftClaimRequest>((obj, sb) => GiftClaimRequestSerializer.Serialize((GiftClaimRequest)obj, sb, false));
            RegisterType<LeaderboardDTO>((obj, sb) => LeaderboardDTOSerializer.Serialize((LeaderboardDTO)obj, sb, false));
            RegisterType<LeaderboardRecord>((obj, sb) => LeaderboardRecordSerializer.Serialize((LeaderboardRecord)obj, sb, false));
            RegisterType<LeaderboardRecordEntry>((obj, sb) => LeaderboardRecordEntrySerializer.Serialize((LeaderboardRecordEntry)obj, sb, false));
            RegisterType<LeaderboardPostResponse>((obj, sb) => LeaderboardPostResponseSerializer.Serialize((LeaderboardPostResponse)obj, sb, false));
            RegisterType<LeaderboardViewDTO>((obj, sb) => LeaderboardViewDTOSerializer.Serialize((LeaderboardViewDTO)obj, sb, false));
            RegisterType<LimitedUserDTO>((obj, sb) => LimitedUserDTOSerializer.Serialize((LimitedUserDTO)obj, sb, false));
            RegisterType<UserDTO>((obj, sb) => UserDTOSerializer.Serialize((UserDTO)obj, sb, false));
            RegisterType<UserGameDTO>((obj, sb) => UserGameDTOSerializer.Serialize((UserGameDTO)obj, sb, false));
        }
    }
}
