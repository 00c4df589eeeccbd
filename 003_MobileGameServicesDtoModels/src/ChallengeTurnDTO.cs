/*
 * Records one submitted turn: its score, a metadata string, a best-turn flag and the submission
 * time.
 */
using System;

namespace MobileGameServices.DtoModels
{
    [DTOSerializable]
    public class ChallengeTurnDTO
    {
        public long Score { get; set; }
        public string MetaData { get; set; }
        public bool BestTurn { get; set; }
        public DateTime SubmissionTimestamp { get; set; }
    }
}
