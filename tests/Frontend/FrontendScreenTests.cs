/*
 * Drives the game's frontend screens as a player would and checks the saved data they change. Each
 * test builds the frontend with only the screens it needs through FrontendWorld.Build, or builds a
 * battle for the post-game test. It adds by hand what the scene would hold (grids, prefab
 * components, popups, views), then clicks handlers by name and runs the player loop so that
 * transitions, fades and popups finish. Results are read from GameWorld.Data, the shop's purchase
 * record and private fields read by name, and each test also calls FrontendWorld.NoErrors. Cash
 * amounts are chosen so that each price shows in what is left.
 */
using System.Collections.Generic;
using System.Threading;
using Armourgeddon.Achievements;
using UnityEngine;
using Xunit;

/// <summary>
/// The assembly turns off test parallelization, so this collection also runs one test at a time
/// with the others.
/// </summary>
[Collection("GameData")]
public class FrontendScreenTests
{
    [Fact]
    public void MainMenuGoesToTheGarageAndTheToolbarsBackReturnsThroughTheHistory()
    {
        // The screen types passed are the only screens built; MainMenu is current right after the
        // build.
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(Garage));
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);

        // Ten frames let the screen change finish; the screen left behind is deactivated, not
        // destroyed.
        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnNextClicked");
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.False(FrontendWorld.Screen<MainMenuUI>().gameObject.activeSelf);

        // The toolbar's back button walks the history, and going back to the first screen leaves
        // no history.
        FrontendWorld.Click(ToolBar.Instance, "OnBackClicked");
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
        // When music is on its on-button shows, and when sound is off its off-button shows, so
        // these two objects follow each flag.
        GameObject musicOn = GameWorld.Get<GameObject>(options, "m_musicBtnOn"), soundOff = GameWorld.Get<GameObject>(options, "m_soundBtnOff");
        Assert.True(musicOn.activeSelf);

        // Each click flips its own flag, and the shown button swaps with it.
        FrontendWorld.Click(options, "OnMusicClicked");
        FrontendWorld.Click(options, "OnSoundClicked");
        Assert.False(GameWorld.Data.MusicEnabled);
        Assert.False(GameWorld.Data.SFXEnabled);
        Assert.False(musicOn.activeSelf);
        Assert.True(soundOff.activeSelf);

        // A second music click turns music back on and leaves sound off: the two switches are
        // independent.
        FrontendWorld.Click(options, "OnMusicClicked");
        Assert.True(GameWorld.Data.MusicEnabled);
        Assert.True(musicOn.activeSelf);
        Assert.False(GameWorld.Data.SFXEnabled);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void OptionsReportAProblemOnADeviceWithMailButNoSmsOffersTheMailComposerNotAnError()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Options));
        // The Simple popup is registered so that an error popup would be queued and seen; the
        // assertion expects none.
        FrontendWorld.Popup<SimplePopup>("Simple");
        EtceteraAndroid.emailComposerAvailable = true;
        try
        {
            // The composer opens and its finish is listened for; no error popup.
            FrontendWorld.Click(FrontendWorld.Screen<Options>(), "OnReportAProblemClicked");
            Assert.False(PopupManager.Instance.IsPopupAlreadyQueued("Simple"));
            // The listener's method name shows that the Options screen hooked its own handler to
            // the composer's finish.
            Assert.Equal("OnMailComposerFinished", EtceteraAndroidManager.promptFinishedWithTextEvent.Method.Name);
        }
        finally
        {
            EtceteraAndroid.emailComposerAvailable = false;
            EtceteraAndroidManager.promptFinishedWithTextEvent = null;
        }
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void TheAchievementsListShowsEachAchievementWithItsProgress()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(AchievementsUI));
        GameObject itemPrefab = (GameObject)Resources.Load("Prefabs/Achievements/AchievementItem", typeof(GameObject));
        FrontendWorld.Wire(itemPrefab.AddComponent<AchievementItem>(), 1);
        // Two achievements replace the list: spender is met at 100 cash spent, and hunter, with an
        // empty title, at 4 kills.
        GameWorld.Set(AchievementManager.Instance, "m_achievements", new List<Achievement>
        {
            new Achievement { Id = "spender", Title = "Big Spender", AchievedDescription = "Spent 100", UnachievedDescription = "Spend 100", Category = AchievementCategory.CashSpent, Target = 100 },
            new Achievement { Id = "hunter", Title = "", UnachievedDescription = "Destroy 4 tanks", Category = AchievementCategory.NumberOfKills, Target = 4 },
        });
        // The 100 cash added is all spent on tank_1_up00 (which costs 100, as the upgrade test
        // shows), so spender is at 100 of 100, and 1 kill of 4 puts hunter at 25%.
        GameWorld.Data.AddCash(100, false);
        GameWorld.Persistent.Shop.PurchaseItem("tank_1_up00", Shop.PurchaseMethod.Cash);
        GameWorld.Data.TotalNumberOfTanksKilled = 1;
        // Init comes after the data is set so the progress it works out reflects those numbers.
        AchievementManager.Instance.Init();

        Transform grid = GameWorld.Get<GameObject>(FrontendWorld.Screen<AchievementsUI>(), "m_itemBoxUIGrid").transform;
        // The grid that the screen fills with items gets the UIGrid the scene would give it.
        grid.gameObject.AddComponent<UIGrid>();

        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnMedalsClicked");
        PlayerLoop.Run(10);
        // There is one item per achievement, named by its id; a met achievement shows its achieved
        // text and an unmet one its unachieved text.
        Assert.Equal(2, grid.childCount);
        Assert.Equal("Big Spender", Label(grid.Find("spender"), "m_title"));
        Assert.Equal("Spent 100", Label(grid.Find("spender"), "m_description"));
        Assert.Equal("100%", Label(grid.Find("spender"), "m_progress"));
        // No title: the id stands in.
        Assert.Equal("hunter", Label(grid.Find("hunter"), "m_title"));
        Assert.Equal("Destroy 4 tanks", Label(grid.Find("hunter"), "m_description"));
        Assert.Equal("25%", Label(grid.Find("hunter"), "m_progress"));

        // Leaving the screen removes its items, so the grid is empty 10 frames later.
        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal(0, grid.childCount);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ResettingTheProfileTakesBackABoughtTank()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Options));
        FrontendWorld.Popup<ProfileResetPopUp>("ProfileResetPopUp");
        GameWorld.Data.AddCash(1000, false);
        // 1000 cash is what tank_2 costs, as the arms dealer test shows.
        GameWorld.Persistent.Shop.PurchaseItem("tank_2", Shop.PurchaseMethod.Cash);
        Assert.Contains("tank_2", GameWorld.Data.OwnedTanks);

        PopupManager.Instance.CreatePopUpMessage("ProfileResetPopUp");
        // Three frames let the queued popup show before it is accepted.
        PlayerLoop.Run(3);
        // Accepting the reset takes the tank out of the owned list and out of the shop's purchase
        // record.
        FrontendWorld.Accept<ProfileResetPopUp>();
        Assert.DoesNotContain("tank_2", GameWorld.Data.OwnedTanks);
        Assert.False(GameWorld.Persistent.Shop.IsPurchased("tank_2"));
        FrontendWorld.NoErrors();
    }

    /// <summary>
    /// Reads the text of one of the item's UILabel fields, found by its name.
    /// </summary>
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
        // The grid, the button prefab and the class icon get the components the scene prefabs
        // would carry.
        grid.gameObject.AddComponent<UICenterOnChild>();
        GameWorld.Get<MyTanksButton>(myTanks, "m_buttonPrefab").gameObject.AddComponent<UIButtonMessage>();
        GameWorld.Get<AnimatedInfo>(myTanks, "m_classIcon").gameObject.AddComponent<UISprite>();

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnMyTanksClicked");
        PlayerLoop.Run(10);
        Assert.Equal("MyTanks", FrontendWorld.Frontend.CurrentScreen.name);
        // Two tanks are owned: the starting tank_1 and the bought tank_2, with one button each, in
        // that order.
        Assert.Equal(2, grid.childCount);
        GameObject second = grid.GetChild(1).gameObject;
        Assert.Equal("tank_2", second.GetComponent<MyTanksButton>().Tank.ID);

        // The button's message: the tank changes behind the camera fade.
        second.GetComponent<UIButtonMessage>().SendMessage("OnClick");
        Assert.Equal("tank_1", GameWorld.Data.CurrentTankID);
        PlayerLoop.Run(30);
        Assert.Equal("tank_2", GameWorld.Data.CurrentTankID);

        // A tap on the tank that is already current goes back to the garage.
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
        // The dealer's tank view and one tier tab are added as the scene would have them.
        PlayerLoop.Build(() => FrontendWorld.Wire(new GameObject("ArmsDealerView").AddComponent<ArmsDealerView>(), 1));
        GameWorld.Get<List<ArmsDealer.TankTierTab>>(dealer, "m_tierTabs").Add(FrontendWorld.Wire(new ArmsDealer.TankTierTab(), 1, dealer));
        GameObject buttonPrefab = GameWorld.Get<ArmsDealerButton>(dealer, "m_armsDealerButtonPrefab").gameObject;
        buttonPrefab.AddComponent<UIButtonMessage>();
        buttonPrefab.AddComponent<UIDragPanelContents>();
        FrontendWorld.Popup<PurchasePopup>("PurchasePopup");
        // The upsell popup gets the three premium colour sprites it uses.
        GameWorld.Set(FrontendWorld.Popup<ArmsDealerUpsellPopup>("ArmsDealerUpsellPopup"), "m_premiumColorSprites", new[] { new GameObject().AddComponent<UISprite>(), new GameObject().AddComponent<UISprite>(), new GameObject().AddComponent<UISprite>() });
        // 1200 cash less tank_2's price of 1000 leaves the 200 asserted below.
        GameWorld.Data.AddCash(1200, false);

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnArmsDealerClicked");
        PlayerLoop.Run(10);
        // Opening the dealer preselects tank_2, which is the tank that the cash purchase buys.
        Assert.Equal("tank_2", GameWorld.Data.SelectedArmsDealerTankID);

        FrontendWorld.Click(dealer, "OnPurchaseWithCash");
        // Accept confirms the purchase popup and returns it, so its ItemID shows what was bought.
        Assert.Equal("tank_2", FrontendWorld.Accept<PurchasePopup>().ItemID);

        Assert.Equal(200, GameWorld.Data.Cash);
        Assert.Contains("tank_2", GameWorld.Data.OwnedTanks);
        Assert.True(GameWorld.Persistent.Shop.IsPurchased("tank_2"));
        // The purchase is counted in the owned tanks of tier 0.
        Assert.Equal(1, GameWorld.Data.TierTanksOwned[0]);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void BuyingAnUpgradeEquipsItAndAnOwnedLevelCanBeEquippedAgain()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(UpgradesNew));
        UpgradesNew upgrades = FrontendWorld.Screen<UpgradesNew>();
        List<UpgradeLevelButton> levels = GameWorld.Get<List<UpgradeLevelButton>>(upgrades, "m_upgradeLevelButtons");
        // Six level buttons, for levels -1 to 4: levels[0] is level -1, the tank's own part, and
        // levels[1] is level 0, the first bought one.
        for (int level = -1; level < 5; ++level)
            levels.Add(Scene<UpgradeLevelButton>(upgrades, "Level" + level, "m_upgradeLevel", level));
        GameWorld.Set(upgrades, "m_upgradeDescriptions", new[] { "id_main_gun", "id_ammo" });
        TabController tabs = GameWorld.Get<TabController>(upgrades, "m_upgradeTabController");
        // One image root and one tab per upgrade part, main gun and ammo; each tab's m_screenTab
        // is the part's index cast to UpgradeTab.
        for (int part = 0; part < 2; ++part)
        {
            GameWorld.Get<List<UpgradeComponent>>(upgrades, "m_upgradeImageRoots").Add(Scene<UpgradeComponent>(upgrades, "Image" + part));
            GameWorld.Get<List<TabButton>>(tabs, "m_tabs").Add(Scene<UpgradeTabButton>(tabs, "Tab" + part, "m_screenTab", (UpgradesNew.UpgradeTab)part));
        }
        FrontendWorld.Popup<PurchasePopup>("PurchasePopup");
        // 150 cash less the 100 that tank_1_up00 costs leaves the 50 asserted below.
        GameWorld.Data.AddCash(150, false);

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnUpgradesClicked");
        PlayerLoop.Run(10);
        // The next level of the cheapest affordable part is picked: the main gun's first.
        FrontendWorld.Click(upgrades, "BuyWithCash");
        Assert.Equal("tank_1_up00", FrontendWorld.Accept<PurchasePopup>().ItemID);
        Assert.Equal(50, GameWorld.Data.Cash);
        Assert.Equal(0, GameWorld.Data.GetBoughtUpgradeLevelForTank("tank_1", 0));
        // Buying equips at once: bought level and equipped level are both 0.
        Assert.Equal(0, GameWorld.Data.GetUpgradeLevelForTank("tank_1", 0));

        // Back to the tank's own part, then the bought one again.
        FrontendWorld.Click(upgrades, "OnUpgradeLevelClicked", levels[0].gameObject);
        FrontendWorld.Click(upgrades, "EquipUpgrade");
        Assert.Equal(-1, GameWorld.Data.GetUpgradeLevelForTank("tank_1", 0));
        Assert.Equal(10, GameWorld.Get<UpgradeSlider>(upgrades, "m_statSliderOne").StatValue);
        FrontendWorld.Click(upgrades, "OnUpgradeLevelClicked", levels[1].gameObject);
        FrontendWorld.Click(upgrades, "EquipUpgrade");
        Assert.Equal(0, GameWorld.Data.GetUpgradeLevelForTank("tank_1", 0));
        Assert.Equal(11, GameWorld.Get<UpgradeSlider>(upgrades, "m_statSliderOne").StatValue);
        Assert.True(GameWorld.Get<GameObject>(levels[1], "m_equippedRoot").activeSelf);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ChoosingAndBuyingACamoInPersonaliseKeepsItOnTheTank()
    {
        PersonaliseNew personalise = Personalise();
        TabController tabs = GameWorld.Get<TabController>(personalise, "m_tabController");
        // The personalise screen's tab list gets a Premium swatch tab.
        GameWorld.Get<List<TabButton>>(tabs, "m_tabs").Add(Scene<SwatchCategoryTabButton>(tabs, "Premium"));
        FrontendWorld.Popup<PurchasePopup>("PurchasePopup");
        // 250 cash less the 200 that the camo costs leaves 50.
        GameWorld.Data.AddCash(250, false);
        PlayerLoop.Run(2);

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnCustomClicked");
        PlayerLoop.Run(10);
        Assert.Equal("Personalise", FrontendWorld.Frontend.CurrentScreen.name);
        Transform camos = GameWorld.Get<UIGrid>(personalise, "m_camoButtonGrid").transform;
        // tank_1 has two camos, so the grid gets two buttons.
        Assert.Equal(2, camos.childCount);

        // Choosing camo 1 applies it at once, before anything is paid.
        FrontendWorld.Click(personalise, "OnCamo", camos.GetChild(1).gameObject);
        Assert.Equal(1, GameWorld.Data.GetCamoCustomization("tank_1").CamoIndex);
        FrontendWorld.Click(personalise, "PurchaseCamoWithCash");
        // The purchase id is the tank id, _camo and the index: tank_1_camo1.
        Assert.Equal("tank_1_camo1", FrontendWorld.Accept<PurchasePopup>().ItemID);
        Assert.Equal(50, GameWorld.Data.Cash);
        Assert.True(GameWorld.Persistent.Shop.IsPurchased("tank_1_camo1"));

        // Bought means equipped: leaving keeps it.
        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.Equal(1, GameWorld.Data.GetCamoCustomization("tank_1").CamoIndex);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ShuffleWithOneCamoAndOneSwatchATabKeepsThemAndTakesTheNextShuffle()
    {
        PersonaliseNew personalise = Personalise();
        CamoList camos = GameWorld.Data.CurrentTank.CamoList;
        // Removing camo 1 leaves only camo 0. The loop gives the first two swatches categories 0
        // and 1 and adds swatches for categories 2 and 3, so there are four swatches, one per
        // category, each with its own tab.
        camos.Camos.RemoveAt(1);
        TabController tabs = GameWorld.Get<TabController>(personalise, "m_tabController");
        for (int i = 0; i < 4; ++i)
        {
            if (i > 1) camos.SwatchList.Swatches.Add(FrontendWorld.Wire(new SwatchItem { ShopId = "tank_1_swatch" + i }, 0));
            SwatchItem.SwatchCategory category = (SwatchItem.SwatchCategory)i;
            camos.SwatchList.Swatches[i].Category = category;
            GameWorld.Get<List<TabButton>>(tabs, "m_tabs").Add(Scene<SwatchCategoryTabButton>(tabs, category.ToString(), "m_category", category));
        }
        PlayerLoop.Run(2);
        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnCustomClicked");
        PlayerLoop.Run(10);

        // No other camo or swatch to draw: the shuffle keeps them and settles, so the next one is taken.
        Thread press = new Thread(() => FrontendWorld.Click(personalise, "OnShufflePressed")) { IsBackground = true };
        press.Start();
        Assert.True(press.Join(10000));
        // Sixty frames let the shuffle settle: neither shuffle flag is left set, and the only
        // camo, index 0, is still on.
        PlayerLoop.Run(60);
        Assert.False(GameWorld.Get<bool>(personalise, "m_isShufflingCamos") || GameWorld.Get<bool>(personalise, "m_isShufflingSwatches"));
        Assert.Equal(0, GameWorld.Data.GetCamoCustomization("tank_1").CamoIndex);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void AGoldPackPressedInTheStoreIsNotPaidForAndGivesNothing()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(StoreNew));
        // The network is reachable so the store goes to billing rather than stopping as offline.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A gold pack of 100, whose gold must still be 0 after the press.
        StoreProduct pack = new StoreProduct { ProductIdentifier = "btgold_2_en", Title = "Gold pack", Type = StoreProduct.ProductType.Gold, Category = "Gold", AmountGiven = 100 };
        FrontendWorld.Popup<SimplePopup>("Simple");
        // The IAPManager is built inside PlayerLoop.Build, and its product data gets the pack.
        PlayerLoop.Build(() =>
        {
            IAPManager iap = FrontendWorld.Wire(new GameObject("IAPManager").AddComponent<IAPManager>(), 1);
            GameWorld.Get<StoreProductsData>(iap, "m_productsData").Products.Add(pack);
        });
        StoreNew store = FrontendWorld.Screen<StoreNew>();

        FrontendWorld.Goto("Store");
        // GoogleIAB.init answers billingNotSupportedEvent, so the manager never initialises; the
        // spinner stays up and no product buttons are made.
        PlayerLoop.Run(120);
        // Billing answers not supported: the store never gets its catalogue, keeps waiting and lists no packs.
        Assert.False(IAPManager.Instance.Initialised);
        Assert.True(GameWorld.Get<GameObject>(store, "m_spinner").activeSelf);
        Assert.Equal(0, GameWorld.Get<UIGrid>(store, "m_shownProductsContainer").transform.childCount);

        // The product button is made from the screen's prefab and pressed directly, since the
        // store lists none.
        StoreProductButton button = (StoreProductButton)Object.Instantiate(GameWorld.Get<StoreProductButton>(store, "m_storeButtonPrefab"));
        button.Product = pack;
        button.View = StoreProductButton.ProductView.Gold;
        FrontendWorld.Click(store, "OnProductPressed", button.gameObject);
        PlayerLoop.Run(120);
        // No Google account on the device: the player is asked to sign in and nothing is bought.
        Assert.NotNull(Object.FindObjectOfType(typeof(SimplePopup)));
        Assert.Equal(0, GameWorld.Data.Gold);
        Assert.False(GameWorld.Data.IsVIP);
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void ChoosingACampaignMissionAndEngagingItLoadsTheBattle()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(CampaignMap));
        // One campaign ladder with two missions. Mission i pays 100×(i+1) cash and needs i+1
        // supplies, so mission 1 pays 200 and needs 2, and each mission has one target enemy in
        // group 1.
        LadderData ladder = ScriptableObject.CreateInstance<LadderData>();
        ladder.LadderID = "campaign_0";
        ladder.LadderType = LadderData.LadderMissionType.Campaign;
        for (int i = 0; i < 2; ++i)
        {
            LadderMissionData mission = new LadderMissionData { CashReward = 100 * (i + 1), SuppliesRequired = i + 1, SceneToLoad = "13-BattleScene" };
            mission.TargetsGroup1.Add(ScriptableObject.CreateInstance<EnemyTank>());
            ladder.Missions.Add(mission);
        }
        GameWorld.Ladders.Ladders.Add(ladder);
        // Mission 0 is saved as complete before the map opens; the test then picks mission 1.
        ladder.Missions[0].GetBattleSettings("campaign_0", 0).SetMissionComplete();
        CampaignMap map = FrontendWorld.Screen<CampaignMap>();
        // One display info for the one campaign, and the page panel gets the panel components the
        // scene would hold.
        GameWorld.Set(map, "m_campaignDisplayInfos", new[] { new CampaignMap.CampaignDisplayInfo() });
        UIDraggablePanel pages = GameWorld.Get<UIDraggablePanel>(map, "m_pageDragPanel");
        pages.gameObject.AddComponent<UIPanel>();
        pages.gameObject.AddComponent<UISpringPanel>();
        CampaignMapPage page = GameWorld.Get<CampaignMapPage>(map, "m_mapPagePrefab");
        FrontendWorld.Wire(GameWorld.Get<CampaignMapButton>(page, "m_buttonPrefab"), 1);
        // The supply count is read before engaging, so that the 2 spent on mission 1 can be
        // checked.
        int supplies = SuppliesSystem.Instance.CurrentEnergy;
        // The loading scene as the Player builds it; the battle scene's own roots are not needed here.
        PlayerLoop.RegisterScene("LoadingScene", () => new GameObject("LoadingManager").AddComponent<LoadingManager>());
        PlayerLoop.RegisterScene("13-BattleScene", () => { });

        FrontendWorld.Click(FrontendWorld.Screen<Garage>(), "OnNextClicked");
        PlayerLoop.Run(10);
        Assert.Equal("CampaignMap", FrontendWorld.Frontend.CurrentScreen.name);
        Transform buttons = GameWorld.Get<UIGrid>(GameWorld.Get<List<CampaignMapPage>>(map, "m_pages")[0], "m_buttonGrid").transform;
        Assert.Equal(2, buttons.childCount);

        // Clicking button 1 picks mission 1. Engaging spends its supplies, sets the battle
        // settings (ladder campaign_0, mission number 1) and the 200 cash reward, then loads the
        // loading scene and after it the battle scene.
        buttons.GetChild(1).SendMessage("OnClick");
        FrontendWorld.Click(map, "Engage");
        Assert.True(Tests.Battle.BattleScene.RunUntil(() => Application.loadedLevelName == "LoadingScene"));
        Assert.Equal(supplies - 2, SuppliesSystem.Instance.CurrentEnergy);
        Assert.Equal("campaign_0", MissionSettings.Instance.CurrentBattleSettings.LadderID);
        Assert.Equal(1, MissionSettings.Instance.CurrentBattleSettings.MissionNumber);
        Assert.Equal(200, GameResults.Instance.CashReward);
        Assert.True(Tests.Battle.BattleScene.RunUntil(() => Application.loadedLevelName == "13-BattleScene"));
        FrontendWorld.NoErrors();
    }

    [Fact]
    public void PostGamePaysOutAWonBattleAndGoesBackToTheFrontend()
    {
        // Only the persistent game data is built: this test starts in battle, with no frontend
        // screens.
        FrontendWorld.Persistent(new ShopItem[0]);
        GameResults results = GameResults.Instance;
        // The build callback gets the player's and the enemy's tank: the enemy gets 10 hit points
        // and both get metadata.
        Tests.Battle.BattleScene battle = Tests.Battle.BattleScene.Build((p, e) =>
        {
            e.DefaultHitPoints = 10f;
            p.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
            e.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
        });
        // The mission's reward, as the campaign map set it up.
        MissionSettings.Instance.CurrentBattleSettings.m_cashReward = 100;
        MissionSettings.Instance.CurrentBattleSettings.m_goldReward = 5;
        // With the target's firing off, only the player shoots, and the test expects one shot to
        // reach the post-game state.
        battle.Game.IsTargetFiringOff = true;
        DefaultMechanic player = (DefaultMechanic)battle.PlayerUnit;
        Assert.True(Tests.Battle.BattleScene.RunUntil(() => player.State == TankState.Aiming));
        // The tap comes once the aim cursor is within 0.1 of the centre.
        Assert.True(Tests.Battle.BattleScene.RunUntil(() => Mathf.Abs(player.AimBar.CursorPosition) < 0.1f));
        battle.Tap();
        Assert.True(Tests.Battle.BattleScene.RunUntil(() => battle.Game.State == Battle.BattleConstants.BattleState.PostGame));

        // The battle HUD's results screen, hidden until the battle is over.
        PostGame post = null;
        // The results screen is built inside PlayerLoop.Build, then switched on and given three
        // frames to start.
        PlayerLoop.Build(() =>
        {
            post = new GameObject("PostGame").AddComponent<PostGame>();
            post.HUDConnector = new GameObject("HUD").AddComponent<BattleHUDConnector>();
            FrontendWorld.Wire(post, 2);
        });
        post.gameObject.SetActive(true);
        PlayerLoop.Run(3);
        // The frontend loader scene is registered empty, so the Next click has a scene to load.
        PlayerLoop.RegisterScene("01-FrontEndLoader", () => { });
        // Errors are checked before the click, while the results screen is shown.
        FrontendWorld.NoErrors();
        FrontendWorld.Click(post, "OnNextClicked");

        // Next records the win, pays 100 cash and 5 gold, counts one win and loads
        // 01-FrontEndLoader.
        Assert.Equal(GameResults.GameResult.Win, results.CurrentGameResult);
        Assert.Equal(100, GameWorld.Data.Cash);
        Assert.Equal(5, GameWorld.Data.Gold);
        Assert.Equal(1, GameWorld.Data.TotalWins);
        Assert.Equal("01-FrontEndLoader", Application.loadedLevelName);
    }

    /// <summary>A child object of the screen holding T, its fields set as the scene has them.</summary>
    // The frontend with the Garage and Personalise screens and the garage's tank views.
    static PersonaliseNew Personalise()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(Garage), typeof(PersonaliseNew));
        PlayerLoop.Build(() =>
        {
            FrontendWorld.Wire(new GameObject("GarageView").AddComponent<GarageView>(), 1);
            FrontendWorld.Wire(new GameObject("ChallengeTankView").AddComponent<ChallengeTankView>(), 1);
        });
        return FrontendWorld.Screen<PersonaliseNew>();
    }

    /// <summary>
    /// fields holds name and value pairs, so its length must be even: fields[0] is set to
    /// fields[1], fields[2] to fields[3], and so on, after the child is wired.
    /// </summary>
    static T Scene<T>(Component parent, string name, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        T c = FrontendWorld.Wire(go.AddComponent<T>(), 1);
        for (int i = 0; i < fields.Length; i += 2) GameWorld.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }
}
