/*
 * Builds the battle scene on Awake. It resolves battle settings through MissionSettings, adding
 * one seeded with the default settings when none exists, then picks the player and enemy tanks. It
 * loads terrain when none is assigned and pushes the settings and tanks into the BattleView and
 * the BattleGameAB found in the scene. It then creates the route under the terrain's "Waypoints"
 * child, gives its WaypointSet to the view, sets up the environment and tutorial, and unloads UI
 * textures. OnDestroy destroys the framework and terrain view objects and releases the
 * environment.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    [SerializeField]
    private PlayerTank m_defaultPlayerTank;

    [SerializeField]
    private BattleSettings m_defaultBattleSettings;

    [SerializeField]
    private GameObject m_battleFramework;

    [SerializeField]
    private GameObject m_terrainBattleView;

    [SerializeField]
    private GameObject m_controller;

    [SerializeField]
    private BattleView m_view;

    [SerializeField]
    private bool m_alwaysOverrideTank = false;

    [SerializeField]
    private GameObject m_terrain;

    [SerializeField]
    private RouteProvider m_routeProvider;

    [SerializeField]
    private TutorialSystem m_tutorialSystem;

    public BattleSettings ActiveBattleSettings { get; set; }

    public EnvironmentData ActiveEnvironmentSettings { get; set; }

    public int CurrentTargetIndex { get; set; }

    public GameObject RouteInstance { get; set; }

    private BattleGameAB m_game;

    void Awake()
    {
        SetupBattle();
    }

    public void SetupBattle()
    {
        MissionSettings missionSettings = MissionSettings.Instance;
        if (missionSettings == null)
        {
            // A MissionSettings is added here only when no instance exists, so the overload below
            // still receives battle settings.
            missionSettings = this.gameObject.AddComponent<MissionSettings>();
            missionSettings.CurrentBattleSettings = m_defaultBattleSettings;
        }

        SetupBattle(missionSettings.CurrentBattleSettings);
    }

    public void SetupBattle(BattleSettings settings)
    {
        // Required if return to Battle fails & reloaded
        if (RouteInstance != null)
        {
            Object.Destroy(RouteInstance);
            RouteInstance = null;
        }

        PlayerTank playerTank = null;
        EnemyTank enemyTank = null;
        ActiveBattleSettings = settings;

        if (MissionSettings.Instance != null)
        {
            // Tanks are filled through ref; either may stay null, and a null player tank is
            // replaced below.
            MissionSettings.Instance.GetTanksForMission(ActiveBattleSettings, ref playerTank, ref enemyTank);
        }
        else
        {
            // Without MissionSettings only the first target is used and the player tank stays null
            // until the default is applied.
            enemyTank = ActiveBattleSettings.Targets[0];
        }

        // m_alwaysOverrideTank forces the default tank even when the mission supplied one.
        if (m_alwaysOverrideTank || playerTank == null)
        {
            playerTank = m_defaultPlayerTank;
        }

        ActiveEnvironmentSettings = ActiveBattleSettings.m_environment;

        DebugUtils.Assert(MissionSettings.Instance != null, "LevelLoader::MissionSettings Instance is null, using default Level and Environment Settings");
        DebugUtils.Assert(PlayerProfile.Instance != null, "LevelLoader::PlayerProfile Instance is null, using default PlayerTank Settings");
        DebugUtils.Assert(ActiveBattleSettings != null, "LevelLoader::ActiveBattleSettings is null", true);
        DebugUtils.Assert(playerTank != null, "LevelLoader::playerTank is null", true);
        DebugUtils.Assert(enemyTank != null, "LevelLoader::enemyTank is null", true);
        DebugUtils.Assert(ActiveEnvironmentSettings != null, "LevelLoader::ActiveEnvironmentSettings is null", true);

        // Terrain is loaded only when none is assigned, so a repeat call keeps the terrain from
        // the first call.
        if (m_terrain == null)
        {
            m_terrain = ActiveEnvironmentSettings.LoadTerrainPrefab();
            m_terrain.transform.parent = m_terrainBattleView.transform;

            Cheats.Log("Loaded Environment " + ActiveEnvironmentSettings.m_description);
        }

        DebugUtils.Assert(m_view != null, "LevelLoader::View Instance is null");
        DebugUtils.Assert(m_controller != null, "LevelLoader::Controller Instance is null");

        if (m_view != null)
        {
            m_view.ActivePlayerTank = playerTank;
            m_view.ActiveBattleSettings = ActiveBattleSettings;
            m_view.ActiveEnemyTank = enemyTank;
        }

        m_game = FindObjectOfType(typeof(BattleGameBase)) as BattleGameAB;
        // Any m_tutorial value other than -1 marks the battle as a tutorial.
        m_game.IsTutorial = ActiveBattleSettings.m_tutorial != -1;
        m_game.ActiveBattleSettings = ActiveBattleSettings;
        m_game.ActivePlayerTank = playerTank;
        m_game.ActiveEnemyTank = enemyTank;

        if (m_view != null)
        {
            m_view.Terrain = m_terrain;
        }

        if (m_view != null && m_terrain != null)
        {
            WaypointControl waypoints = m_view.GetComponent<WaypointControl>();

            // A route is created only when the terrain has a direct child named "Waypoints".
            Transform parent = m_terrain.transform.FindChild("Waypoints");
            if (parent != null)
            {
                int routeId = ActiveBattleSettings.m_route;

                // Daily assignment missions take their route from the provider instead of the
                // settings.
                if (ActiveBattleSettings.LadderType == LadderData.LadderMissionType.DailyAssignment && m_routeProvider != null)
                {
                    routeId = m_routeProvider.GetDailyRouteID();                    
                }
                Cheats.Log("Loading Route ID: " + routeId);

                if (m_routeProvider != null)
                {
                    GameObject instance = m_routeProvider.CreateRouteObject(routeId);
                    if (instance != null)
                    {
                        // The world position is read before reparenting and reused as the local
                        // position, so the prefab position becomes an offset: (10,0,5) under a
                        // parent at (100,0,0) ends at (110,0,5) when the parent has no rotation or
                        // scale.
                        Vector3 pos = instance.transform.position;
                        instance.transform.parent = parent;
                        instance.transform.localPosition = pos;

                        WaypointSet waypointSet = instance.GetComponent<WaypointSet>();
                        if (waypointSet != null)
                        {
                            // The view's waypoint set is replaced only when the route carries a
                            // WaypointSet.
                            waypoints.WaypointSet = waypointSet;
                        }

                        // Kept so a later SetupBattle call destroys this route before creating
                        // another.
                        RouteInstance = instance;
                    }
                }
            }
        }

        if( m_routeProvider != null)
        {
            m_routeProvider.OptimiseEnvironmentForRoute(ActiveBattleSettings.m_route);
        }

        if (m_tutorialSystem != null)
        {
            m_tutorialSystem.SetupTutorial(ActiveBattleSettings.m_tutorial, ActiveBattleSettings.m_tutorialIsNormalBattle);
        }

        SDUIMaterialsRegister.UnloadTextures();
    }

    void OnDestroy()
    {
        if (m_battleFramework != null)
        {
            Destroy(m_battleFramework);
        }

        if (m_terrainBattleView != null)
        {
            Destroy(m_terrainBattleView);
        }

        // Releases the environment data that LoadTerrainPrefab was called on.
        if (ActiveEnvironmentSettings != null)
        {
            ActiveEnvironmentSettings.Release();
        }
    }    
}
