using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Tests.Battle
{
    // The battle scene's root objects with their serialized fields, as the scene file holds them;
    // LevelLoader then sets the battle up from the default battle settings. Left out: the HUD
    // (inactive) and BattleStateManager, whose state graph is editor-made data.
    class BattleScene
    {
        public BattleGameAB Game;
        public BattleView View;

        /// <summary>
        /// Both read through Game on each access, so they give whatever units it holds at that
        /// moment, and throw while Game is still null.
        /// </summary>
        public BattleMechanic PlayerUnit { get { return Game.PlayerTankUnit; } }
        public BattleMechanic EnemyUnit { get { return Game.TargetTankUnit; } }

        /// <summary>
        /// tune, when given, gets both tank assets after the enemy's aim times are set and before
        /// any prefab is built, so it can override those times or change PrefabName and have the
        /// prefabs built at the new paths.
        /// </summary>
        public static BattleScene Build(Action<PlayerTank, EnemyTank> tune = null)
        {
            BattleScene s = new BattleScene();
            // CreateInstance has already run Awake and OnEnable on these assets, so those messages
            // see none of the fields set below.
            PlayerTank player = ScriptableObject.CreateInstance<PlayerTank>();
            EnemyTank enemy = ScriptableObject.CreateInstance<EnemyTank>();
            player.PrefabName = "Tanks/PlayerTank";
            enemy.PrefabName = "Tanks/EnemyTank";
            // The enemy aims for exactly 1 second.
            Set(enemy, "m_enemyMinAimTime", 1f);
            Set(enemy, "m_enemyMaxAimTime", 1f);
            if (tune != null) tune(player, enemy);
            // Built before the scene so the Resources cache already holds them; the player and
            // enemy paths differ, so each tank gets its own prefab object.
            TankPrefab(player.PrefabName);
            TankPrefab(enemy.PrefabName);
            ReloadUIPrefab("UI/Mechanic_C7_UI");
            GolfUIPrefab("UI/Mechanic_C4_UI");

            BattleSettings settings = ScriptableObject.CreateInstance<BattleSettings>();
            settings.m_targets = new[] { enemy };
            settings.m_environment = ScriptableObject.CreateInstance<EnvironmentData>();

            // Game and View are set only when PlayerLoop.Build runs this callback; until then they
            // stay null.
            PlayerLoop.Build(() =>
            {
                GameObject mechanics = new GameObject("Mechanics");
                // Both mechanics become children of Mechanics, and the selector takes the
                // DefaultMechanic that Mechanic returns for each.
                Add<BattleMechanicSelector>(mechanics, "m_playerMechanic", Mechanic(mechanics, "PlayerMechanic", true),
                    "m_targetMechanic", Mechanic(mechanics, "EnemyMechanic", false));
                GameObject loaderObject = new GameObject("LevelLoader");
                GameObject viewObject = new GameObject("BattleView");
                GameObject gameObject = new GameObject("BattleGame");
                GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
                GameObject terrain = new GameObject("Terrain");

                Camera camera = cameraObject.AddComponent<Camera>();
                CameraController controller = Add<CameraController>(cameraObject);
                TargetCamera targetCamera = Add<TargetCamera>(cameraObject);
                KillCamera killCamera = Add<KillCamera>(cameraObject);
                IM2_TrackTargetCamera trackCamera = Add<IM2_TrackTargetCamera>(cameraObject);
                CameraShake shake = Add<CameraShake>(cameraObject);
                ResultsScreenCamera results = Add<ResultsScreenCamera>(cameraObject, "m_camController", controller);
                FxAnimator fx = Add<FxAnimator>(cameraObject, "m_controller", Add<FxController>(cameraObject));

                GameObject route = new GameObject("Route");
                GameObject spawn = new GameObject("SpawnPoint");
                spawn.transform.position = new Vector3(40f, 0f, 40f);
                // The first waypoint carries the enemy's spawn location at (40, 0, 40) and the
                // StartAim mission point; the second sits at z = 100.
                GameObject first = Waypoint(route, "Waypoint01", Vector3.zero);
                Add<SpawnEnemy>(first, "m_spawnLocation", spawn.transform);
                Add<WaypointMissionPoint>(first, "m_MissionPoint", WaypointMissionPoint.MissionPoint.StartAim);
                Waypoint(route, "Waypoint02", new Vector3(0f, 0f, 100f));
                WaypointSet set = Add<WaypointSet>(route);

                // The HUD is left out: its object stays inactive, so only the flags the battle reads are there.
                GameObject hudRoot = new GameObject("GlobalHUD");
                hudRoot.SetActive(false);
                GlobalHUD hud = Add<GlobalHUD>(hudRoot);
                WaypointControl waypoints = Add<WaypointControl>(viewObject, "m_Waypoints", set);
                // One CameraShake fills all three shaker fields, and as no Shell prefab is built
                // beforehand, the projectile sits on a fresh blank asset object named Shell.
                BattleView view = Add<BattleView>(viewObject, "m_Camera", camera, "m_TargetCamera", targetCamera,
                    "m_KillCamera", killCamera, "m_IM2TrackCamera", trackCamera, "m_camController", controller,
                    "m_resultsScreenCamera", results, "m_WaypointControl", waypoints, "m_fxAnimator", fx,
                    "m_CameraShakerTankHit", shake, "m_UICameraShakerTankHit", shake, "m_CameraShakerFireGun", shake,
                    "m_globalHud", hud, "m_battleLevel", Add<BattleViewLevel>(terrain),
                    "m_projectile", Add<ProjectileScript>((GameObject)Resources.Load("Shell", typeof(GameObject))));

                BattleInput input = Add<BattleInput>(gameObject, "m_hud", hud);
                IM2_DesiredAimTarget aim = Add<IM2_DesiredAimTarget>(new GameObject("AimTarget"), "m_input", input, "m_view", view, "m_gameCamera", camera);
                BattleGameAB game = Add<BattleGameAB>(gameObject, "m_input", input, "m_aimingTarget", aim,
                    "m_statistics", Add<BattleStatistics>(gameObject));
                // Input and view were created before the game they point to, so these back
                // references can only be filled in now.
                Set(input, "m_game", game);
                Set(view, "m_BattleGameObject", game);

                GameObject hudObject = new GameObject("HUD");
                BattleHUDConnector connector = Add<BattleHUDConnector>(hudObject, "m_battleController", game, "m_battleView", view,
                    "m_input", input, "m_aimTarget", aim);
                // Set last because the MoveableHUD needs the connector, which itself needs the
                // finished view.
                Set(view, "m_moveableHud", Add<MoveableHUD>(hudObject, "m_HUDConnector", connector));

                Add<LevelLoader>(loaderObject, "m_defaultPlayerTank", player, "m_defaultBattleSettings", settings,
                    "m_view", view, "m_controller", gameObject, "m_terrain", terrain, "m_terrainBattleView", new GameObject("TerrainView"));
                s.Game = game;
                s.View = view;
            });
            return s;
        }

        static BattleMechanic Mechanic(GameObject parent, string name, bool player)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            Add<BattleReloadBar>(go);
            if (player) Add<AimBar_BB>(go);
            return Add<DefaultMechanic>(go);
        }

        static GameObject Waypoint(GameObject route, string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = route.transform;
            go.transform.position = position;
            Add<Waypoint>(go);
            return go;
        }

        // The tank prefab: hull with physics, tracks, distance tracker, particles, destruction and a
        // turret carrying the gun mount.
        static void TankPrefab(string path)
        {
            GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
            // The turret sits 2 above the hull's origin, and the gun mount sits at the turret's
            // origin, turned -90 degrees about x.
            GameObject turret = Child(prefab, "Turret", 2f);
            GameObject mount = Child(turret, "gun_mount_parent", 0f);
            mount.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            prefab.AddComponent<Rigidbody>();
            Add<TrackControlComplex>(prefab);
            Add<DistanceTracker>(prefab);
            Add<PlayParticles>(prefab);
            Add<TankDestruction>(prefab);
            Add<TurretControl>(prefab, "m_Turret", turret, "m_turretSpeed", 90f);
        }

        // The mechanic's HUD prefab: the radial reload bar that holds the reload until the bonus charge is shown.
        static void ReloadUIPrefab(string path)
        {
            GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
            Add<RadialReloadBarUI>(prefab, "m_radialSpriteLeft", Radial(prefab, "Left"), "m_radialSpriteRight", Radial(prefab, "Right"));
        }

        // The golf mechanic's HUD prefab: a power bar 100 high with its impact band at 40..60, the
        // reload pips and the impact zone marker.
        static void GolfUIPrefab(string path)
        {
            GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
            GameObject bar = Child(prefab, "PowerBar", 0f);
            GameObject arrows = Child(bar, "Arrows", 0f);
            GameObject spline = Child(bar, "Track", 0f);
            // The Spline must be added here, before the next statement reads it back with
            // GetComponent; its two points span the same 0 to 100 as the Min and Max markers.
            Add<Spline>(spline, "m_points", new[] { Child(spline, "P0", 0f).transform, Child(spline, "P1", 100f).transform });
            c4_power_bar power = Add<c4_power_bar>(bar, "m_minPowerMarker", Child(bar, "Min", 0f).transform,
                "m_maxPowerMarker", Child(bar, "Max", 100f).transform, "m_impactStartMarker", Child(bar, "ImpactStart", 40f).transform,
                "m_impactEndMarker", Child(bar, "ImpactEnd", 60f).transform, "m_arrows", arrows.transform,
                "m_arrowSplineTrack", spline.GetComponent<Spline>(), "m_rightArrow", Child(arrows, "Right", 0f).AddComponent<SpriteRenderer>(),
                "m_powerBarMaterial", new Material((Shader)null), "m_readyToFire", Child(bar, "ReadyToFire", 0f));

            GameObject reload = Child(prefab, "Reload", 0f);
            reload.AddComponent<ReloadPulse>();
            GameObject pip = Child(prefab, "Pip", 0f);
            // The pip template gets its c4_reload_pip here, before Pips reads it with
            // GetComponent; both pip rows then share this one template.
            Add<c4_reload_pip>(pip, "m_off", Child(pip, "Off", 0f).AddComponent<SpriteRenderer>(), "m_on", Child(pip, "On", 0f).AddComponent<SpriteRenderer>());
            c4_reload reloadBar = Add<c4_reload>(reload, "m_leftPips", Pips(reload, pip), "m_rightPips", Pips(reload, pip),
                "m_reloadingText", Child(reload, "Text", 0f));
            Add<c4_mechanicUI>(prefab, "m_powerBar", power, "m_reloadBar", reloadBar, "m_impactZone", Child(prefab, "ImpactZone", 0f));
        }

        static c4_reload_pips Pips(GameObject parent, GameObject pip)
        {
            // Each call makes a new Pips part, so the left and right rows are separate objects,
            // each running from local y 0 to 10 with 5 pips.
            GameObject go = Child(parent, "Pips", 0f);
            return Add<c4_reload_pips>(go, "m_from", Child(go, "From", 0f).transform, "m_to", Child(go, "To", 10f).transform,
                "m_numPips", 5, "m_pip", pip.GetComponent<c4_reload_pip>());
        }

        // A part of a prefab: an asset object itself, so it lives only in its instances.
        static GameObject Child(GameObject parent, string name, float y)
        {
            // The counter makes each path unique. In the first build of a run, the player's turret
            // comes from PlayerTank-1/Turret and its mount from Turret-2/gun_mount_parent;
            // Resources names each object after the last segment, so they are still called Turret
            // and gun_mount_parent.
            GameObject go = (GameObject)Resources.Load(parent.name + "-" + (++s_parts) + "/" + name, typeof(GameObject));
            go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(0f, y, 0f);
            return go;
        }

        /// <summary>
        /// Never reset, so part paths keep growing across builds and no build is handed a part
        /// cached by an earlier one.
        /// </summary>
        static int s_parts;

        static RadialSprite Radial(GameObject parent, string name)
        {
            GameObject go = Child(parent, name, 0f);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            return Add<RadialSprite>(go);
        }

        public void Tap()
        {
            // Press and release fall in separate frames, so the press is seen in one frame and the
            // release in the next.
            PlayerLoop.SetMouseButton(0, true);
            PlayerLoop.Frame();
            PlayerLoop.SetMouseButton(0, false);
            PlayerLoop.Frame();
        }

        // Runs frames until the condition holds; false if it never does within the limit.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 900)
        {
            // Checked before each frame and once more after the last, so at most maxFrames frames
            // run; a condition already true runs none, and maxFrames 0 only checks once.
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PlayerLoop.Frame();
            }
            return condition();
        }

        // Adds a component with its serialized fields set; as Unity's loader does, serializable
        // class fields left empty hold a default instance.
        public static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            T c = go.AddComponent<T>();
            // Walks from T up through its base types, stopping before MonoBehaviour; DeclaredOnly
            // visits each field once, in the type that declares it.
            for (Type t = typeof(T); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Fields that are already non-null keep their value; these include those with
                    // initializers and every value-type field. Private fields without
                    // SerializeField are also left alone.
                    if (f.GetValue(c) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    // Arrays become empty arrays. Lists, AnimationCurve and serializable plain
                    // classes other than string and delegates get a new instance, through a
                    // non-public constructor if need be. Unity objects stay null.
                    if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (typeof(IList).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(AnimationCurve) || (f.FieldType.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType.IsClass && f.FieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        f.SetValue(c, f.FieldType == typeof(AnimationCurve) ? new AnimationCurve() : Activator.CreateInstance(f.FieldType, true));
                }
            // fields holds name and value pairs, applied after the defaults, so a given value
            // replaces a default instance; an odd count throws IndexOutOfRangeException.
            for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            return c;
        }

        public static void Set(object target, string field, object value)
        {
            // Searches from the runtime type up through its bases and sets the first field of that
            // name, so a derived type's field wins. A value of the wrong type makes SetValue throw
            // ArgumentException, and no match throws MissingFieldException.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
