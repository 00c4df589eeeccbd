using UnityEngine;
using Xunit;

[Collection("GameData")]
public class LevelUpRewardTests
{
    static T Widget<T>(object owner, string field) where T : Component
    {
        T widget = new GameObject(field).AddComponent<T>();
        GameWorld.Set(owner, field, widget);
        return widget;
    }

    [Fact]
    public void CollectingTheLevelUpRewardPaysItOnce()
    {
        GameWorld.Reset();
        LevelUpRewardPopup popup = new GameObject("LevelUpRewardPopup").AddComponent<LevelUpRewardPopup>();
        Widget<UISprite>(popup, "m_insignia");
        Widget<UILabel>(popup, "m_levelRank");
        GameObject levelName = new GameObject("m_levelNameLbl");
        levelName.AddComponent<UILabel>();
        GameWorld.Set(popup, "m_levelNameLbl", levelName.AddComponent<UILabelLocalised>());
        Widget<UILabel>(popup, "m_collectMultiplierLbl");
        Widget<UIButtonDisable>(popup, "m_rewardBtnDisable");
        Widget<UIPanelAlpha>(popup, "m_rewardButton");
        foreach (string sprite in new[] { "m_rewardBtnBackgroundImage", "m_rewardBtnGoldImage", "m_rewardBtnGlowImage" })
        {
            Widget<UISprite>(popup, sprite);
        }
        Widget<UILabel>(popup, "m_rewardLabel");
        Widget<UILabel>(popup, "m_rewardAmountLabel");

        popup.PlayerLevel = 2;
        popup.CashReward = 500;
        popup.GoldReward = 5;
        popup.SendMessage("OnCollectClicked", popup.gameObject);
        popup.SendMessage("OnCollectClicked", popup.gameObject);

        Assert.Equal(500, GameWorld.Data.Cash);
        Assert.Equal(5, GameWorld.Data.Gold);
        Assert.True(popup.RewardCollected);
        Assert.Equal(1, SecurePrefs.GetInt("reward_collected", 0));
        Assert.Equal("5", GameWorld.Get<UILabel>(popup, "m_collectMultiplierLbl").text);
        UnityEngine.Object.Destroy(popup.gameObject);
    }
}
