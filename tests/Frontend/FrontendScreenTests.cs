using System.Collections.Generic;
using Armourgeddon.Achievements;
using UnityEngine;
using Xunit;

[Collection("GameData")]
public class FrontendScreenTests
{
    [Fact]
    public void MainMenuGoesToTheGarageAndBackThroughTheHistory()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(Garage));
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);

        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnNextClicked");
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.False(FrontendWorld.Screen<MainMenuUI>().gameObject.activeSelf);

        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.False(FrontendWorld.Screen<Garage>().gameObject.activeSelf);
        Assert.False(FrontendWorld.Frontend.HasHistory);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void OptionsTurnsMusicAndSoundOffAndOnAgain()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Options));
        Options options = FrontendWorld.Screen<Options>();
        GameObject musicOn = GameWorld.Get<GameObject>(options, "m_musicBtnOn"), soundOff = GameWorld.Get<GameObject>(options, "m_soundBtnOff");
        Assert.True(musicOn.activeSelf);

        FrontendWorld.Click(options, "OnMusicClicked");
        FrontendWorld.Click(options, "OnSoundClicked");
        Assert.False(GameWorld.Data.MusicEnabled);
        Assert.False(GameWorld.Data.SFXEnabled);
        Assert.False(musicOn.activeSelf);
        Assert.True(soundOff.activeSelf);

        FrontendWorld.Click(options, "OnMusicClicked");
        Assert.True(GameWorld.Data.MusicEnabled);
        Assert.True(musicOn.activeSelf);
        Assert.False(GameWorld.Data.SFXEnabled);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void TheAchievementsListShowsEachAchievementWithItsProgress()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(AchievementsUI));
        GameObject itemPrefab = (GameObject)Resources.Load("Prefabs/Achievements/AchievementItem", typeof(GameObject));
        FrontendWorld.Wire(itemPrefab.AddComponent<AchievementItem>(), 1);
        GameWorld.Set(AchievementManager.Instance, "m_achievements", new List<Achievement>
        {
            new Achievement { Id = "spender", Title = "Big Spender", AchievedDescription = "Spent 100", UnachievedDescription = "Spend 100", Category = AchievementCategory.CashSpent, Target = 100 },
            new Achievement { Id = "hunter", Title = "", UnachievedDescription = "Destroy 4 tanks", Category = AchievementCategory.NumberOfKills, Target = 4 },
        });
        GameWorld.Data.AddCash(100, false);
        GameWorld.Persistent.Shop.PurchaseItem("tank_1_up0", Shop.PurchaseMethod.Cash);
        GameWorld.Data.TotalNumberOfTanksKilled = 1;
        AchievementManager.Instance.Init();

        Transform grid = GameWorld.Get<GameObject>(FrontendWorld.Screen<AchievementsUI>(), "m_itemBoxUIGrid").transform;
        grid.gameObject.AddComponent<UIGrid>();

        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnMedalsClicked");
        PlayerLoop.Run(10);
        Assert.Equal(2, grid.childCount);
        Assert.Equal("Big Spender", Label(grid.Find("spender"), "m_title"));
        Assert.Equal("Spent 100", Label(grid.Find("spender"), "m_description"));
        Assert.Equal("100%", Label(grid.Find("spender"), "m_progress"));
        // No title: the id stands in.
        Assert.Equal("hunter", Label(grid.Find("hunter"), "m_title"));
        Assert.Equal("Destroy 4 tanks", Label(grid.Find("hunter"), "m_description"));
        Assert.Equal("25%", Label(grid.Find("hunter"), "m_progress"));

        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal(0, grid.childCount);
        FrontendWorld.NoErrors();
    }

    static string Label(Transform item, string field)
    {
        return GameWorld.Get<UILabel>(item.GetComponent<AchievementItem>(), field).text;
    }

    [Fact]
    public void MyTanksSelectsAnotherOwnedTankAndATapOnItGoesBack()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(MyTanksNew));
        GameWorld.Data.AddCash(1000, false);
        GameWorld.Persistent.Shop.PurchaseItem("tank_2", Shop.PurchaseMethod.Cash);
        MyTanksNew myTanks = FrontendWorld.Screen<MyTanksNew>();
        Transform grid = GameWorld.Get<UIGrid>(myTanks, "m_buttonGrid").transform;
        grid.gameObject.AddComponent<UICenterOnChild>();
        GameWorld.Get<MyTanksButton>(myTanks, "m_buttonPrefab").gameObject.AddComponent<UIButtonMessage>();
        GameWorld.Get<AnimatedInfo>(myTanks, "m_classIcon").gameObject.AddComponent<UISprite>();

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnMyTanksClicked");
        PlayerLoop.Run(10);
        Assert.Equal("MyTanks", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.Equal(2, grid.childCount);
        GameObject second = grid.GetChild(1).gameObject;
        Assert.Equal("tank_2", second.GetComponent<MyTanksButton>().Tank.ID);

        // The button's message: the tank changes behind the camera fade.
        second.GetComponent<UIButtonMessage>().SendMessage("OnClick");
        Assert.Equal("tank_1", GameWorld.Data.CurrentTankID);
        PlayerLoop.Run(30);
        Assert.Equal("tank_2", GameWorld.Data.CurrentTankID);

        second.GetComponent<UIButtonMessage>().SendMessage("OnClick");
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.Equal("tank_2", GameWorld.Data.CurrentTank.ID);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BuyingATankAtTheArmsDealerWithCash()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(ArmsDealer));
        ArmsDealer dealer = FrontendWorld.Screen<ArmsDealer>();
        PlayerLoop.Build(() => FrontendWorld.Wire(new GameObject("ArmsDealerView").AddComponent<ArmsDealerView>(), 1));
        GameWorld.Get<List<ArmsDealer.TankTierTab>>(dealer, "m_tierTabs").Add(FrontendWorld.Wire(new ArmsDealer.TankTierTab(), 1, dealer));
        GameObject buttonPrefab = GameWorld.Get<ArmsDealerButton>(dealer, "m_armsDealerButtonPrefab").gameObject;
        buttonPrefab.AddComponent<UIButtonMessage>();
        buttonPrefab.AddComponent<UIDragPanelContents>();
        PurchasePopup purchase = FrontendWorld.Popup<PurchasePopup>("PurchasePopup");
        GameWorld.Set(FrontendWorld.Popup<ArmsDealerUpsellPopup>("ArmsDealerUpsellPopup"), "m_premiumColorSprites", new[] { new GameObject().AddComponent<UISprite>(), new GameObject().AddComponent<UISprite>(), new GameObject().AddComponent<UISprite>() });
        GameWorld.Data.AddCash(1200, false);

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnArmsDealerClicked");
        PlayerLoop.Run(10);
        Assert.Equal("tank_2", GameWorld.Data.SelectedArmsDealerTankID);

        FrontendWorld.Click(dealer, "OnPurchaseWithCash");
        PurchasePopup popup = (PurchasePopup)Object.FindObjectOfType(typeof(PurchasePopup));
        Assert.Equal("tank_2", popup.ItemID);
        popup.SendMessage("OnYesClicked", popup.gameObject);
        PlayerLoop.Run(3);

        Assert.Equal(200, GameWorld.Data.Cash);
        Assert.Contains("tank_2", GameWorld.Data.OwnedTanks);
        Assert.True(GameWorld.Persistent.Shop.IsPurchased("tank_2"));
        Assert.Equal(1, GameWorld.Data.TierTanksOwned[0]);
        FrontendWorld.NoErrors();
    }
}
