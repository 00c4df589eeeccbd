/*
 * Presses Android's back key, which Unity reports as Escape, on the frontend screens, on popups
 * and in battle, and checks what each case does. FrontendWorld and BattleScene build each scene,
 * and Escape holds the key for one frame, releases it and runs two more steps. The Hud helper adds
 * the battle HUD's UI camera, popup manager and results screen, so that the pause menu and the
 * post-game screen can respond to the key.
 */
using Tests.Battle;
using UnityEngine;
using Xunit;

// Android's back key, which Unity reports as Escape.
[Collection("GameData")]
public class BackKeyTests
{
    static void Escape()
    {
        // The key is held down for exactly one frame, so each call counts as a single press.
        PlayerLoop.SetKey(KeyCode.Escape, true);
        PlayerLoop.Frame();
        PlayerLoop.SetKey(KeyCode.Escape, false);
        // The two extra steps let the response, such as a popup opening or closing, take effect
        // before the asserts.
        PlayerLoop.Run(2);
    }

    [Fact]
    public void BackOnTheMainMenuAsksWhetherToQuit()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI));
        // Registers the prompt prefab that the back key opens.
        FrontendWorld.Popup<TwoButtonPopup>("TwoButtonPopup");

        Escape();
        TwoButtonPopup prompt = (TwoButtonPopup)Object.FindObjectOfType(typeof(TwoButtonPopup));
        // The quit prompt's title is the localised exit confirmation text.
        Assert.Equal(Localiser.Instance.GetString("exit_confirmation_title"), prompt.TitleID);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BackOnAPopupPressesItsBackButton()
    {
        FrontendWorld.Build(new ShopItem[0]);
        // The popup's close button, which its progressor presses for the back key.
        SimplePopup prefab = FrontendWorld.Popup<SimplePopup>("Simple");
        GameObject close = (GameObject)Resources.Load("Popups/Simple/Close", typeof(GameObject));
        close.transform.parent = prefab.transform;
        // The button sends OnCloseClicked to the popup when it is released.
        UIButtonMessage button = close.AddComponent<UIButtonMessage>();
        button.target = prefab.gameObject;
        button.functionName = "OnCloseClicked";
        button.trigger = UIButtonMessage.Trigger.OnRelease;
        // The progressor is given the button that it presses when the back key is used.
        GameWorld.Set(prefab.gameObject.AddComponent<PopupProgressorScript>(), "m_button", button);
        PopupManager.Instance.CreatePopUpMessage("Simple");
        PlayerLoop.Run(2);
        // The popup is showing before the key is pressed.
        Assert.True(PopupManager.Instance.Active);

        Escape();
        // The back key pressed the close button, and the popup manager no longer has an active
        // popup.
        Assert.False(PopupManager.Instance.Active);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BackInABattleBetweenShotsPausesItBackAgainResumesIt()
    {
        FrontendWorld.Persistent(new ShopItem[0]);
        BattleScene s = BattleScene.Build((p, e) => e.MetaData = ScriptableObject.CreateInstance<TankMetaData>());
        GlobalHUD hud = Hud(s);
        FrontendWorld.Popup<PausePopup>("PausePopup");
        s.Game.IsTargetFiringOff = true;
        // The player is aiming, which means between shots.
        Assert.True(BattleScene.RunUntil(() => ((DefaultMechanic)s.PlayerUnit).State == TankState.Aiming));

        Escape();
        // The first press shows the pause menu and stops the game. The second press resumes it,
        // and the third stops it again.
        Assert.True(hud.IsPauseMenuShowing);
        Assert.True(s.Game.IsStopped);
        Escape();
        Assert.False(s.Game.IsStopped);
        Escape();
        Assert.True(s.Game.IsStopped);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BackOnALostBattlesResultsGoesOnToTheFrontend()
    {
        FrontendWorld.Persistent(new ShopItem[0]);
        // Every enemy shot is at least good (10 damage) and the player does not fire.
        BattleScene s = BattleScene.Build((p, e) =>
        {
            p.DefaultHitPoints = 10f;
            e.AIOddsForGood = 1f;
            p.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
            e.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
        });
        s.Game.IsPlayerFiringOff = true;
        Hud(s);
        // The lost battle takes up to 1800 steps to reach the results screen.
        Assert.True(BattleScene.RunUntil(() => s.Game.State == Battle.BattleConstants.BattleState.PostGame, 1800));
        PlayerLoop.Run(3);
        // Registering the frontend loader scene with an empty builder lets the level load that the
        // back key starts go through.
        PlayerLoop.RegisterScene("01-FrontEndLoader", () => { });

        Escape();
        Assert.Equal(GameResults.GameResult.Loss, GameResults.Instance.CurrentGameResult);
        // Pressing back on the results records the loss once in the saved totals.
        Assert.Equal(1, GameWorld.Data.TotalLosses);
        Assert.Equal("01-FrontEndLoader", Application.loadedLevelName);
        // The back-key flag is cleared after the press.
        Assert.False(BackKeyEnums.m_exitBackKey);
    }

    [Fact]
    public void BackOnTheGarageGoesBackToTheMainMenu()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(Garage));
        // The toolbar's back button drops its journey crumbs for the back key.
        PlayerLoop.Build(() =>
        {
            GameObject back = GameWorld.Get<GameObject>(ToolBar.Instance, "m_backButton");
            back.name = "BackBtn";
            // The back button has to be named BackBtn and carry a journey crumb so that the back
            // key treats it as the toolbar's back button.
            FrontendWorld.Wire(back.AddComponent<JourneyDropCrumb>(), 1);
        });
        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnNextClicked");
        // The move to Garage runs over the next 10 steps.
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);

        Escape();
        PlayerLoop.Run(10);
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);
        // Going back from Garage does not open the quit prompt that the main menu shows.
        Assert.Null(Object.FindObjectOfType(typeof(TwoButtonPopup)));
        FrontendWorld.NoErrors();
    }

    /// <summary>
    /// The battle HUD with its results screen prefab, and the NGUI camera it hides while paused, with
    /// the popup manager.
    /// </summary>
    static GlobalHUD Hud(BattleScene s)
    {
        GlobalHUD hud = GameWorld.Get<GlobalHUD>(s.View, "m_globalHud");
        PlayerLoop.Build(() =>
        {
            // The UI camera is on the NGUI layer.
            GameObject ui = new GameObject("UICamera") { layer = LayerMask.NameToLayer("NGUI") };
            ui.AddComponent<Camera>();
            GameObject globalUI = new GameObject("GlobalUI");
            globalUI.transform.parent = ui.transform;
            new GameObject("HUD").transform.parent = globalUI.transform;
            FrontendWorld.Popups(ui);
            BattleHUDConnector connector = (BattleHUDConnector)Object.FindObjectOfType(typeof(BattleHUDConnector));
            // The HUD gets the connector that the popup setup created.
            GameWorld.Set(hud, "m_HUDConnector", connector);
            PostGame results = (PostGame)Resources.Load("PostGame", typeof(PostGame));
            // The results prefab shares that connector before it is wired in as the HUD's
            // post-game root.
            results.HUDConnector = connector;
            GameWorld.Set(hud, "m_postGameRoot", FrontendWorld.Wire(results, 2));
            FrontendWorld.Wire(hud, 2);
            hud.gameObject.SetActive(true);
        });
        // One frame lets the newly built HUD wake before the test uses it.
        PlayerLoop.Frame();
        return hud;
    }
}
