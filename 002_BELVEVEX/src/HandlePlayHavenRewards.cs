/*
 * Asks for PlayHaven content when a collider whose root object is tagged "Player" enters this
 * object's trigger. Rewards that PlayHaven grants are turned into gold or cash. Then the toolbar's
 * currency labels are refreshed.
 */
using UnityEngine;
using PlayHaven;

[RequireComponent (typeof(PlayHavenContentRequester))]
public class HandlePlayHavenRewards : MonoBehaviour 
{
	// --- MonoBehaviour Methods ---
	void Awake()
	{
		contentRequester = GetComponent<PlayHavenContentRequester>();
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider.transform.root.tag == "Player")
		{
			contentRequester.Request();
		}
	}
	
	public void OnPlayHavenRewardGiven(Reward reward)
	{
		if (PersistentGameData.Instance != null)
		{
			// Only the names "gold", "cash" and "cash_with_xp" grant anything; the last one passes
			// true to AddCash. Other names grant nothing, but the labels are still refreshed.
			switch (reward.name)
			{
				case "gold":
					PersistentGameData.Instance.AddGold(reward.quantity, 0);
					break;
				case "cash":
					PersistentGameData.Instance.AddCash(reward.quantity, false);
					break;
				case "cash_with_xp":
					PersistentGameData.Instance.AddCash(reward.quantity, true);
					break;
				default:
					break;
			}
			
			ToolBar.Instance.UpdateCashAndGoldLabels();
		}
	}
	
	// --- Fields ---
	PlayHavenContentRequester contentRequester;
}
