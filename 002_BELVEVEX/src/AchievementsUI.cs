/*
 * Builds a list of achievement entries under a grid object while the screen is shown, and tears it
 * down when the screen is hidden. EnableScreen activates the object and creates one prefab
 * instance per achievement reported by AchievementManager. DisableScreen destroys those instances
 * before deactivating, so each showing rebuilds the list from current data. The enter, exit and
 * animation hooks do nothing here.
 */
using UnityEngine;
using Armourgeddon.Achievements;
using System;

public class AchievementsUI : MonoBehaviour , IFrontendScreen 
{
	public void EnableScreen (IScreenSetupParams setupParams)
	{
        gameObject.SetActive(true);
        PopulateAchievements();
    }

    public void EnterScreen ()
	{
    }
	
	public void ExitScreen ()
	{
    }

	public void DisableScreen ()
	{
        // Clearing must come before deactivation: GetComponentsInChildren skips inactive objects
        // by default, so once the screen is hidden its items would no longer be found.
        ClearAchievements();
		gameObject.SetActive (false);
	}

	public void PlayEnterAnimation()
	{
	}
	
	public void PlayExitAnimation()
	{
    }

    void PopulateAchievements()
    {
        if (AchievementManager.Instance != null)
        {
            if (m_itemBoxUIGrid != null)
            {
                m_itemBoxUIGridTransform = m_itemBoxUIGrid.transform;
            }

            Achievement[] achievements = AchievementManager.Instance.GetAchievements();

            for (int i = 0; i < achievements.Length; i++)
            {
                GameObject achievementBoxObject = null;
                
                // The prefab is loaded through Resources on every loop pass and then instantiated,
                // and each copy is named after its achievement id.
                achievementBoxObject = Instantiate(Resources.Load("Prefabs/Achievements/AchievementItem", typeof(GameObject)) as GameObject) as GameObject;

                if (achievementBoxObject != null)
                {
                    achievementBoxObject.name = achievements[i].Id;
                    Transform t = achievementBoxObject.transform;
                    // Assigning parent keeps the world scale, so localScale is reset afterwards to
                    // give each entry unit scale inside the grid.
                    t.parent = m_itemBoxUIGridTransform;
                    t.localPosition = Vector3.zero;
                    t.localScale = m_identityScale;
                    AchievementItem achievementItem = achievementBoxObject.GetComponent<AchievementItem>();

                    if (achievementItem != null)
                    {
                        // An empty title falls back to the id. The description shown depends on
                        // IsUnlocked, and progress shows the previous value rather than a current
                        // one.
                        achievementItem.Title = !string.IsNullOrEmpty(achievements[i].Title) ? achievements[i].Title : achievements[i].Id;
                        achievementItem.Description = achievements[i].IsUnlocked ? achievements[i].AchievedDescription : achievements[i].UnachievedDescription;
                        achievementItem.Progress = achievements[i].PrevProgress;
                        achievementItem.Icon = achievements[i].Id;
                    }
                }
            }

            // Flags the grid to lay out the newly added children.
            m_itemBoxUIGrid.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    void ClearAchievements()
    {
        AchievementItem[] achievementItems = m_itemBoxUIGrid.gameObject.GetComponentsInChildren<AchievementItem>();
        for (int i = 0; i < achievementItems.Length; i++)
        {
            Destroy(achievementItems[i].gameObject);                                 
        }
    }

    void OnAchievementsClicked(GameObject button)
    {
        GameCenter.Instance.ShowAchievements();
    }


    [SerializeField]
    GameObject m_itemBoxUIGrid = null;
    Transform m_itemBoxUIGridTransform;
    Vector3 m_identityScale = new Vector3(1f, 1f, 1f);
}
