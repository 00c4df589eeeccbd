/*
 * Overrides both responses with empty bodies, skipping all base handling.
 */
using UnityEngine;

public class TankDealPopup : TwoButtonPopup
{
    protected override void HandleNoResponse()
    {

	}

    protected override void HandleYesResponse()
    {

	}
}
