/*
 * Records the deal start time in UTC before the base popup setup runs.
 */
using System;

public class BeginnerDealPopupJourneyItem : PopupJourneyItem
{
    protected override void Setup() {
        PersistentGameData.Instance.DealStartTime = DateTime.UtcNow;
        base.Setup();
    }
}
