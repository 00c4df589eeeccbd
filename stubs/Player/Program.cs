// The start: a console program doing the Unity player's part. It sets the player's state, registers
// a builder for each scene the game loads by name, builds the first scene and runs frames until
// Application.Quit or the frame limit given on the command line. Scenes are not written: each
// builder creates only the root components that the game's code names for that scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        // Scene name -> root objects, each a name and the components (by class name) on it.
        static readonly Dictionary<string, string[][]> Scenes = new Dictionary<string, string[][]>
        {
            // EmptyScene asks JourneyManager for the entry point (EmptyScene.Start) and waits on ServerDataManager (EmptyScene.Update).
            { "00-Empty", new[] { new[] { "EmptyScene", "EmptyScene" }, new[] { "ServerDataManager", "ServerDataManager" }, new[] { "WTFJourneyManager", "WTFJourneyManager" } } },
            // FrontendListener waits on FrontendManager.OnLoaded.
            { "01-FrontEndLoader", new[] { new[] { "FrontendManager", "FrontendManager", "FrontendListener" } } },
            // MechanicsLoader and PostGame load it; MechanicMenu's buttons leave it.
            { "MechanicsMenu", new[] { new[] { "MechanicMenu", "MechanicMenu" } } },
            // BattleGameAB.EndGame loads it; LoadingManager.Start loads the battle.
            { "LoadingScene", new[] { new[] { "LoadingManager", "LoadingManager" } } },
        };

        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
            Screen.width = 1280;
            Screen.height = 720;
            foreach (var scene in Scenes)
            {
                var roots = scene.Value;
                PlayerLoop.RegisterScene(scene.Key, () => Build(roots));
            }
            PlayerLoop.Build(BuildFirstScene);
            PlayerLoop.Run(frames);
            Console.WriteLine("Player: stopped after frame " + Time.frameCount + " in scene '" + Application.loadedLevelName + "'");
            return 0;
        }

        // The first scene: DeviceChecker with its CrackTest (DeviceChecker.m_crackTest).
        static void BuildFirstScene()
        {
            GameObject go = new GameObject("DeviceChecker");
            Component crackTest = Add(go, "CrackTest");
            Component checker = Add(go, "DeviceChecker");
            if (checker != null)
            {
                checker.GetType().GetField("m_crackTest", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(checker, crackTest);
            }
        }

        static void Build(string[][] roots)
        {
            foreach (string[] root in roots)
            {
                GameObject go = new GameObject(root[0]);
                for (int i = 1; i < root.Length; i++)
                {
                    Add(go, root[i]);
                }
            }
        }

        // Components are named as a scene file names its scripts: by class name.
        static Component Add(GameObject go, string className)
        {
            Type type = Type.GetType(className + ", Assembly-CSharp");
            if (type == null)
            {
                Debug.LogError("Player: the script " + className + " is not in the build");
                return null;
            }
            return go.AddComponent(type);
        }
    }
}
