using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

[assembly: FreshSingletons]

// Before each test, no singleton points at an object an earlier test destroyed (as after a restart).
public class FreshSingletonsAttribute : BeforeAfterTestAttribute
{
    public override void Before(MethodInfo methodUnderTest)
    {
        FrontendWorld.ClearStale();
    }
}

/// <summary>
/// The frontend scene: GameWorld's persistent objects, the scene's singletons, the toolbar, a main
/// camera and a FrontendManager over the screens asked for and PreGameLoad, each with its serialized
/// fields filled as Unity's loader would (strings empty, arrays and lists empty, referenced objects present).
/// </summary>
public static class FrontendWorld
{
    public static FrontendManager Frontend;
    public static readonly List<string> Errors = new List<string>();

    /// <summary>
    /// A tank with two upgradeable parts (main gun, ammo) of five levels, shop ids id_up{part}{level};
    /// stat bar n starts at 10 and part n-1 adds its level number.
    /// </summary>
    static PlayerTank Tank(string id, int tier)
    {
        Upgrade upgrade = ScriptableObject.CreateInstance<Upgrade>();
        for (int item = 0; item < 2; ++item)
        {
            UpgradeItem part = new UpgradeItem();
            for (int level = 0; level < 5; ++level)
            {
                UpgradeLevel upgradeLevel = new UpgradeLevel { ShopId = id + "_up" + item + level };
                for (int bar = 1; bar <= 4; ++bar) upgradeLevel.SetProperty("UIBAR" + bar, bar == item + 1 ? level + 1 : 0);
                part.Levels.Add(upgradeLevel);
            }
            upgrade.Items.Add(part);
        }
        for (int bar = 1; bar <= 4; ++bar) upgrade.Defaults.Add(new Property("UIBAR" + bar, 10));
        PlayerTank tank = ScriptableObject.CreateInstance<PlayerTank>();
        tank.name = id;
        tank.ID = id;
        tank.Tier = tier;
        tank.DefaultShotStrength = 10f;
        tank.DefaultHitPoints = 100f;
        tank.MetaData = ScriptableObject.CreateInstance<TankMetaData>();
        tank.MetaData.TankName = id;
        tank.Upgrades = upgrade;
        tank.UpgradeMapping = ScriptableObject.CreateInstance<UpgradeMapping>();
        tank.PrefabName = id;
        GameObject prefab = (GameObject)Resources.Load(id, typeof(GameObject));
        prefab.AddComponent<CamoCompositor>().m_material = new Material((Shader)null);
        prefab.AddComponent<PlayParticles>();
        Wire(prefab.AddComponent<TurretControl>(), 0);
        prefab.AddComponent<Rigidbody>();
        tank.CamoList = ScriptableObject.CreateInstance<CamoList>();
        tank.CamoList.OriginalMaterial = new Material((Shader)null);
        Wire(tank.CamoList, 0);
        tank.CamoList.SwatchList = ScriptableObject.CreateInstance<SwatchList>();
        tank.CamoList.SwatchList.Swatches = new List<SwatchItem>();
        for (int i = 0; i < 2; ++i)
        {
            tank.CamoList.Camos.Add(Wire(new CamoItem { ShopId = id + "_camo" + i }, 0));
            tank.CamoList.SwatchList.Swatches.Add(Wire(new SwatchItem { ShopId = id + "_swatch" + i }, 0));
        }
        return tank;
    }

    /// <summary>
    /// Two tanks on tier 0: tank_1, owned and current, and tank_2 for 1000 cash; each with two parts
    /// of five upgrade levels at 100 cash a level number (or 10 gold); plus the given items.
    /// </summary>
    public static void Build(ShopItem[] items, params Type[] screens)
    {
        Persistent(items);
        PlayerLoop.Build(() =>
        {
            GameObject globals = new GameObject("Globals");
            foreach (Type t in new[] { typeof(MissionSettings), typeof(ChallengeRefresher), typeof(WTFJourneyManager) })
                Wire(globals.AddComponent(t), 1);
            Popups(globals);
            ToolBar toolBar = Wire(new GameObject("ToolBar").AddComponent<ToolBar>(), 2);
            Animation banner = GameWorld.Get<Animation>(toolBar.DealBar, "m_rootAnimation");
            foreach (string clip in new[] { "m_simpleBannerAnimation", "m_extendedBannerAnimation" })
            {
                GameWorld.Set(toolBar.DealBar, clip, clip);
                banner.AddClip(new AnimationClip { length = 0.5f }, clip);
            }
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Wire(camera.AddComponent<CameraFadeScript>(), 1);
            GameWorld.Set(camera.AddComponent<CameraController>(), "m_frameProvider", Wire(camera.AddComponent<CameraLookAtScript>(), 1));
            GameObject root = new GameObject("Frontend");
            root.AddComponent<UIRoot>().manualHeight = 640;
            foreach (Type t in screens)
            {
                GameObject screen = new GameObject(ScreenName(t));
                screen.transform.parent = root.transform;
                Wire(screen.AddComponent(t), 2);
            }
            GameObject preGame = new GameObject("PreGameLoad");
            preGame.transform.parent = root.transform;
            preGame.AddComponent<PreGameLoad>();
            Frontend = root.AddComponent<FrontendManager>();
            GameObject uiCamera = new GameObject("UICamera");
            uiCamera.AddComponent<Camera>();
            GameWorld.Set(Frontend, "m_nguiCamera", uiCamera.AddComponent<UICamera>());
            GameWorld.Set(Frontend, "m_defaultScreen", screens.Length > 0 ? ScreenName(screens[0]) : "");
        });
        PlayerLoop.Frame();
        GameWorld.Persistent.Shop.PurchaseItem("tank_1", Shop.PurchaseMethod.Redemption);
        SuppliesSystem.Instance.Init();
        SuppliesSystem.Instance.ReplenishEnergy();
    }

    /// <summary>
    /// A fresh start with only the objects kept across scenes: the player's data, the shop and the tanks.
    /// </summary>
    public static void Persistent(ShopItem[] items)
    {
        Clear();
        Application.internetReachability = NetworkReachability.NotReachable;
        List<ShopItem> shop = new List<ShopItem>(items);
        List<PlayerTank> tanks = null;
        PlayerLoop.Build(() => tanks = new List<PlayerTank> { Tank("tank_1", 0), Tank("tank_2", 0) });
        foreach (PlayerTank tank in tanks)
        {
            shop.Add(GameWorld.Item(tank.ID, ShopItem.ShopItemType.Tank, 1000, 50));
            for (int i = 0; i < 10; ++i) shop.Add(GameWorld.Item(tank.ID + "_up" + i / 5 + i % 5, ShopItem.ShopItemType.Upgrade, 100 * (i % 5 + 1), 10));
            for (int i = 0; i < 2; ++i) shop.Add(GameWorld.Item(tank.ID + "_camo" + i, ShopItem.ShopItemType.Camo, 200, 20));
            for (int i = 0; i < 2; ++i) shop.Add(GameWorld.Item(tank.ID + "_swatch" + i, ShopItem.ShopItemType.Swatch, 50, 5));
        }
        GameWorld.Reset(shop.ToArray());
        // The profile's cached camo choices go with the rest of the old profile.
        GameWorld.Get<IDictionary>(PlayerProfile.Instance, "m_camos").Clear();
        PlayerLoop.Build(() =>
        {
            Wire(GameWorld.Data, 1);
            RenderTexture[] camoTargets = new RenderTexture[5];
            for (int i = 0; i < camoTargets.Length; ++i) camoTargets[i] = new RenderTexture(256, 256, 0);
            GameWorld.Set(GameWorld.Persistent, "m_camoRTs", camoTargets);
            Wire(GameWorld.Persistent, 1);
            Wire(GameWorld.Persistent.gameObject.AddComponent<SDFacebook>(), 1);
            FreeTankDealData deal = GameWorld.Get<FreeTankDealData>(GameWorld.Data, "m_freeTankDeal");
            GameWorld.Set(deal, "m_freeTankShopID", "tank_2");
            GameWorld.Set(Wire(GameWorld.Persistent.gameObject.AddComponent<FreeTankDealView>(), 1), "m_dealData", deal);
            Wire(GameWorld.Persistent.gameObject.AddComponent<SuppliesSystem>(), 1);
            Wire(GameWorld.Persistent.gameObject.AddComponent<GameResults>(), 1);
            TankManager manager = new GameObject("TankManager").AddComponent<TankManager>();
            GameWorld.Set(manager, "m_tanks", tanks);
            Wire(manager, 1);
        });
        GameWorld.Set(GameWorld.Data, "m_defaultSelectedTank", "tank_1");
        Errors.Clear();
        Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + trace); });
    }

    /// <summary>
    /// Ends the run as a restart would: no objects, no saved prefs, and no singleton left pointing
    /// at a destroyed object.
    /// </summary>
    public static void Clear()
    {
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        ClearStale();
    }

    public static void ClearStale()
    {
        foreach (Type type in typeof(PersistentGameData).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && !type.ContainsGenericParameters && !f.IsLiteral && !f.IsInitOnly)
                {
                    UnityEngine.Object o = (UnityEngine.Object)f.GetValue(null);
                    if (!ReferenceEquals(o, null) && !o) f.SetValue(null, null);
                }
    }

    public static string ScreenName(Type t)
    {
        return t == typeof(MainMenuUI) ? "MainMenu" : t.Name.Replace("New", "").Replace("UI", "").Replace("Screen", "");
    }

    public static T Screen<T>() where T : Component
    {
        return Frontend.transform.Find(ScreenName(typeof(T))).GetComponent<T>();
    }

    /// <summary>Goes to a screen as a button would and lets the transition finish.</summary>
    public static void Goto(string screen, IScreenSetupParams setup = null)
    {
        Frontend.Goto(screen, setup);
        PlayerLoop.Run(10);
    }

    /// <summary>An NGUI button message to the screen's handler, then a few frames.</summary>
    public static void Click(Component screen, string handler, GameObject button = null)
    {
        screen.SendMessage(handler, button ?? screen.gameObject);
        PlayerLoop.Run(3);
    }

    /// <summary>The popup on show, answered with its Yes button.</summary>
    public static T Accept<T>() where T : Popup
    {
        T popup = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
        popup.SendMessage("OnYesClicked", popup.gameObject);
        PlayerLoop.Run(3);
        return popup;
    }

    public static void NoErrors()
    {
        Assert.True(Errors.Count == 0, string.Join("\n", Errors.GetRange(0, Math.Min(3, Errors.Count))));
    }

    static bool Serialized(FieldInfo f)
    {
        return !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
    }

    /// <summary>Fills the unset serialized fields as Unity's loader does; referenced objects become children.</summary>
    public static T Wire<T>(T target, int depth, Component owner = null)
    {
        owner = owner ?? target as Component;
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Serialized(f) || f.GetValue(target) != null) continue;
                Type ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(target, "");
                else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsInterface) f.SetValue(target, Activator.CreateInstance(ft));
                else if (owner == null) continue;
                else if (ft == typeof(GameObject)) f.SetValue(target, Child(owner, f.Name));
                else if (ft == typeof(Transform)) f.SetValue(target, Child(owner, f.Name).transform);
                else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract) f.SetValue(target, ScriptableObject.CreateInstance(ft));
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth > 0)
                {
                    GameObject go = Child(owner, f.Name);
                    // A localised label drives the NGUI label beside it.
                    if (typeof(UILabelLocalised).IsAssignableFrom(ft)) go.AddComponent<UILabel>();
                    Component c = go.AddComponent(ft);
                    f.SetValue(target, c);
                    if (c is MonoBehaviour) Wire(c, depth - 1);
                }
                else if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsClass && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, Wire(Activator.CreateInstance(ft), depth, owner));
            }
        }
        return target;
    }

    /// <summary>The scene's PopupManager on the object, with its backdrop prefab.</summary>
    public static PopupManager Popups(GameObject owner)
    {
        GameObject backdrop = (GameObject)Resources.Load("Popups/Backdrop", typeof(GameObject));
        backdrop.AddComponent<UIWidget>();
        PopupManager popups = owner.AddComponent<PopupManager>();
        GameWorld.Set(popups, "m_popupBackgroundPrefab", backdrop);
        return popups;
    }

    /// <summary>A popup the PopupManager creates by id, from a prefab holding T with its fields set.</summary>
    public static T Popup<T>(string id) where T : Popup
    {
        GameObject prefab = (GameObject)Resources.Load("Popups/" + id, typeof(GameObject));
        T popup = Wire(prefab.AddComponent<T>(), 1);
        PopupManager.PopupType type = new PopupManager.PopupType { ResourceName = "Popups/" + id };
        GameWorld.Set(type, "m_popupID", id);
        GameWorld.Get<List<PopupManager.PopupType>>(PopupManager.Instance, "m_popupTypes").Add(type);
        return popup;
    }

    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
