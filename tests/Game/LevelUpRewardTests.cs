/*
 * These tests check that reaching a new level offers that level's cash and gold reward through
 * LevelUpRewardPopup, and that collecting it pays once. The first test reaches the level by
 * winning a battle and opening the results screen. The second gains the XP directly in a frontend
 * scene, then reloads that scene before collecting. The static constructor registers that frontend
 * scene, and its builder reads the static popup-type list each time it runs. Dispose clears the
 * frontend world after every test.
 */
using System.Collections.Generic;
using Tests.Battle;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class LevelUpRewardTests : System.IDisposable
{
    // These tests leave the popups, the frontend and a pending scene load behind; the game's tests after them need none.
    public void Dispose()
    {
        FrontendWorld.Clear();
    }

    /// <summary>
    /// Name under which the frontend builder is registered with PlayerLoop; Application.LoadLevel
    /// uses it in the second test.
    /// </summary>
    const string c_frontendScene = "LevelUpRewardTests.Frontend";
    /// <summary>
    /// The scene builder's lambda reads this field when the scene is loaded, not when it is
    /// registered, so the list the second test assigns before LoadLevel is the one the popup
    /// manager gets.
    /// </summary>
    static List<PopupManager.PopupType> ms_popupTypes;

    static LevelUpRewardTests()
    {
        // A frontend scene: its manager (no screen needed), FrontendListener, the toolbar and the popups.
        PlayerLoop.RegisterScene(c_frontendScene, () =>
        {
            GameObject root = new GameObject("Frontend");
            root.AddComponent<Camera>();
            FrontendManager frontend = root.AddComponent<FrontendManager>();
            GameWorld.Set(frontend, "m_nguiCamera", root.AddComponent<UICamera>());
            GameWorld.Set(frontend, "m_defaultScreen", "");
            root.AddComponent<FrontendListener>();
            FrontendWorld.Wire(new GameObject("ToolBar").AddComponent<ToolBar>(), 2);
            GameWorld.Set(FrontendWorld.Popups(root), "m_popupTypes", ms_popupTypes);
        });
    }

    [Fact]
    public void AWonBattleThatRaisesTheLevelOffersThatLevelsRewardAndCollectingPaysItOnce()
    {
        FrontendWorld.Persistent(new ShopItem[0]);
        BattleScene battle = BattleScene.Build((p, e) =>
        {
            // The enemy gets few hit points, since the test fires a single shot and then expects
            // the battle to reach PostGame.
            e.DefaultHitPoints = 10f;
            p.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
            e.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
        });
        // 10000 cash earns 100 XP, level 2's threshold.
        MissionSettings.Instance.CurrentBattleSettings.m_cashReward = 10000;
        // Index 1 is level 2, as the popup's PlayerLevel assertion shows; its rewards are
        // overwritten so the expected payout is known.
        PlayerLevelData.PlayerLevel level2 = GameWorld.Data.CurrentPlayerLevelData.PlayerLevels[1];
        level2.CashReward = 300;
        level2.GoldReward = 7;
        battle.Game.IsTargetFiringOff = true;
        DefaultMechanic player = (DefaultMechanic)battle.PlayerUnit;
        // Wait for the aiming state, then wait until the aim bar cursor is within 0.1 of zero
        // before tapping to fire.
        Assert.True(BattleScene.RunUntil(() => player.State == TankState.Aiming));
        Assert.True(BattleScene.RunUntil(() => Mathf.Abs(player.AimBar.CursorPosition) < 0.1f));
        battle.Tap();
        Assert.True(BattleScene.RunUntil(() => battle.Game.State == Battle.BattleConstants.BattleState.PostGame));

        // The battle HUD's results screen and popups.
        PostGame post = null;
        PlayerLoop.Build(() =>
        {
            post = new GameObject("PostGame").AddComponent<PostGame>();
            post.HUDConnector = new GameObject("HUD").AddComponent<BattleHUDConnector>();
            FrontendWorld.Wire(post, 2);
            FrontendWorld.Popups(new GameObject("PopupManager"));
        });
        post.gameObject.SetActive(true);
        // A few frames let the activated results screen start before Next is clicked.
        PlayerLoop.Run(3);
        // The popup is registered under this name before Next is clicked; the test then finds it
        // in the scene.
        FrontendWorld.Popup<LevelUpRewardPopup>("LevelUpRewardPopUp");
        // An empty scene is registered under the name Next may load, so the pending load has
        // something to run.
        PlayerLoop.RegisterScene("01-FrontEndLoader", () => { });
        post.SendMessage("OnNextClicked", post.gameObject);

        LevelUpRewardPopup popup = (LevelUpRewardPopup)Object.FindObjectOfType(typeof(LevelUpRewardPopup));
        Assert.Equal(2, popup.PlayerLevel);
        Assert.Equal(300, popup.CashReward);
        Assert.Equal(7, popup.GoldReward);
        // Collect is sent twice; the totals below show the second click pays nothing. Cash is
        // 10000 from the battle plus 300 from the reward, which gives 10300, and gold is 7.
        popup.SendMessage("OnCollectClicked", popup.gameObject);
        popup.SendMessage("OnCollectClicked", popup.gameObject);
        Assert.Equal(10300, GameWorld.Data.Cash);
        Assert.Equal(7, GameWorld.Data.Gold);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ALevelUpPopupGoneBeforeCollectingIsRebuiltByTheNextFrontendLoad()
    {
        FrontendWorld.Persistent(new ShopItem[0]);
        // The player's data lives through scene loads, as in the game.
        Object.DontDestroyOnLoad(GameWorld.Data.gameObject);
        // The frontend scene's popup manager gets an empty type list; the level-up popup is
        // registered separately after the load.
        ms_popupTypes = new List<PopupManager.PopupType>();
        Application.LoadLevel(c_frontendScene);
        // One frame runs the scene load and its builder.
        PlayerLoop.Frame();
        FrontendWorld.Popup<LevelUpRewardPopup>("LevelUpRewardPopUp");
        GameWorld.Data.CurrentPlayerLevelData.PlayerLevels[1].CashReward = 300;
        // 100 XP is level 2's threshold, so the popup appears without any battle.
        GameWorld.Data.AddXP(100);
        Assert.NotNull(Object.FindObjectOfType(typeof(LevelUpRewardPopup)));

        // The frontend is loaded again before the reward is collected.
        Application.LoadLevel(c_frontendScene);
        // After the reload frame, the popup found is one built by the new frontend, and it still
        // offers level 2 and its 300 cash.
        PlayerLoop.Frame();

        LevelUpRewardPopup popup = (LevelUpRewardPopup)Object.FindObjectOfType(typeof(LevelUpRewardPopup));
        Assert.Equal(2, popup.PlayerLevel);
        Assert.Equal(300, popup.CashReward);
        popup.SendMessage("OnCollectClicked", popup.gameObject);
        // There was no battle here, so the only cash is the 300 reward.
        Assert.Equal(300, GameWorld.Data.Cash);
        FrontendWorld.NoErrors();
    }
}
