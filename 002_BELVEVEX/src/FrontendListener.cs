/*
 * Subscribes to the frontend and server-data load events on Start and removes the same handlers on
 * destroy. When the frontend finishes loading, it shows the toolbar, hides the default splash,
 * lets delivery popups show, auto-completes the battle mission and queues one placement request:
 * post_game if a game has been played, launch otherwise. It then claims any unclaimed level-up
 * rewards.
 */
using UnityEngine;

public class FrontendListener : MonoBehaviour 
{
	
	void Start()
    {
		if (FrontendManager.Instance != null)
		{
			FrontendManager.Instance.OnLoaded += OnFrontendLoaded;
		}

		if (ServerDataManager.Instance != null) {
			ServerDataManager.Instance.OnLoaded += OnServerDataLoaded;
			ServerDataManager.Instance.OnPostLoaded += OnPostServerDataLoaded;
		}
	}

	/// <summary>
	/// These removals mirror the subscriptions in Start, so the singletons keep no handlers that
	/// point at a destroyed listener.
	/// </summary>
	void OnDestroy() {
		if (FrontendManager.Instance != null)
		{
			FrontendManager.Instance.OnLoaded -= OnFrontendLoaded;
		}

		if (ServerDataManager.Instance != null) {
			ServerDataManager.Instance.OnLoaded -= OnServerDataLoaded;
			ServerDataManager.Instance.OnPostLoaded -= OnPostServerDataLoaded;
		}
	}

    private void OnFrontendLoaded()
    {
        ToolBar.Instance.gameObject.SetActive(true);

        DefaultSplash.Show = false;

        if (PersistentGameObject.Instance != null) {
            PersistentGameObject.Instance.DeliveryListener.CanShowPopups = true;
        }

        BattleSettings.AutoCompleteMission();

        // Earlier requests are cleared before the single request below is pushed.
        PlacementManager.ClearRequestQ();

        if (FrontendManager.GamePlayed) {
            PlacementManager.PushRequest("post_game");
        } else {
            PlacementManager.PushRequest("launch");
        }

        if (LevelUpRewardPopup.UnClaimedRewards) {
            LevelUpRewardPopup.ClaimRewards();
        }
    }

    private void OnServerDataLoaded()
    {
    }

    private void OnPostServerDataLoaded()
    {
    }
}
