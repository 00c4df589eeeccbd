using Tests.Battle;
using UnityEngine;
using Xunit;

// Android's back key, which Unity reports as Escape.
[Collection("GameData")]
public class BackKeyTests
{
    static void Escape()
    {
        PlayerLoop.SetKey(KeyCode.Escape, true);
        PlayerLoop.Frame();
        PlayerLoop.SetKey(KeyCode.Escape, false);
        PlayerLoop.Run(2);
    }

    [Fact]
    public void BackOnTheMainMenuAsksWhetherToQuit()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI));
        FrontendWorld.Popup<TwoButtonPopup>("TwoButtonPopup");

        Escape();
        TwoButtonPopup prompt = (TwoButtonPopup)Object.FindObjectOfType(typeof(TwoButtonPopup));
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
        UIButtonMessage button = close.AddComponent<UIButtonMessage>();
        button.target = prefab.gameObject;
        button.functionName = "OnCloseClicked";
        button.trigger = UIButtonMessage.Trigger.OnRelease;
        GameWorld.Set(prefab.gameObject.AddComponent<PopupProgressorScript>(), "m_button", button);
        PopupManager.Instance.CreatePopUpMessage("Simple");
        PlayerLoop.Run(2);
        Assert.True(PopupManager.Instance.Active);

        Escape();
        Assert.False(PopupManager.Instance.Active);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BackInABattleBetweenShotsPausesItBackAgainResumesIt()
    {
        FrontendWorld.Persistent(new ShopItem[0]);
        BattleScene s = BattleScene.Build((p, e) => e.MetaData = ScriptableObject.CreateInstance<TankMetaData>());
        // The battle HUD, and the NGUI camera it hides while paused, with the popup manager.
        GlobalHUD hud = GameWorld.Get<GlobalHUD>(s.View, "m_globalHud");
        PlayerLoop.Build(() =>
        {
            GameObject ui = new GameObject("UICamera") { layer = LayerMask.NameToLayer("NGUI") };
            ui.AddComponent<Camera>();
            GameObject globalUI = new GameObject("GlobalUI");
            globalUI.transform.parent = ui.transform;
            new GameObject("HUD").transform.parent = globalUI.transform;
            FrontendWorld.Popups(ui);
            GameWorld.Set(hud, "m_HUDConnector", Object.FindObjectOfType(typeof(BattleHUDConnector)));
            FrontendWorld.Wire(hud, 2);
            hud.gameObject.SetActive(true);
        });
        PlayerLoop.Frame();
        FrontendWorld.Popup<PausePopup>("PausePopup");
        s.Game.IsTargetFiringOff = true;
        Assert.True(BattleScene.RunUntil(() => ((DefaultMechanic)s.PlayerUnit).State == TankState.Aiming));

        Escape();
        Assert.True(hud.IsPauseMenuShowing);
        Assert.True(s.Game.IsStopped);
        Escape();
        Assert.False(s.Game.IsStopped);
        Escape();
        Assert.True(s.Game.IsStopped);
        FrontendWorld.NoErrors();
    }
}
