using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game the way the example does, from a wiped save, and drives it with the
    /// example's own commands.
    /// </summary>
    static class Play
    {
        /// <summary>
        /// Starts on the loading screen; its debug hour (the inspector's isDebugNight and _hour)
        /// decides day or night, so the tests don't depend on the clock.
        /// </summary>
        public static void Start(int seed = 7, int hour = 12)
        {
            Host.Shutdown();
            Host.Quiet = true;
            GoogleIAB.setTestPaying(false);
            TalvemexInputManager.Swipe = null;
            MenuManager.startElement = "main";
            ItemController.diamondlvl = false;
            global::Hud.Coins = 0;
            global::Hud.Score = 0;
            WorldManager.Random = new System.Random(seed);
            Scenes.Register();
            UserData.Reset();
            Host.Start();
            LoadingGame loading = One<LoadingGame>();
            loading.isDebugNight = true;
            loading._hour = hour;
        }

        /// <summary>
        /// Starts, passes the loading screen and stops on the menu. <paramref name="save"/> runs on
        /// the loading screen (the saved game the menu will read); <paramref name="scene"/> runs on
        /// the game scene before its first frame, like inspector values.
        /// </summary>
        public static void Menu(Action save = null, Action scene = null, int seed = 7)
        {
            Start(seed);
            Host.Run(0.2f);
            if (save != null)
            {
                save();
                UserData.Save();
            }
            Host.QueueKey(KeyCode.A);
            while (Application.loadedLevelName != "GameScene")
                Host.Frame();
            if (scene != null)
                scene();
            Host.Run(0.1f);
        }

        /// <summary>From the menu into a running run with the HUD shown.</summary>
        public static void Run(Action save = null, Action scene = null, int seed = 7)
        {
            Menu(save, scene, seed);
            Do("tap play");
            Host.Run(4);
        }

        public static string Do(params string[] lines)
        {
            StringWriter output = new StringWriter();
            foreach (string line in lines)
                Assert.True(Commands.Execute(line, output), line);
            string text = output.ToString();
            Assert.DoesNotContain("error:", text);
            return text;
        }

        public static T One<T>() where T : UnityEngine.Object
        {
            return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
        }

        public static GameObject Obj(string name)
        {
            return Commands.Find(name);
        }

        public static bool Shown(string name)
        {
            return Host.SceneObjects().Exists(o => o.name == name && Commands.OnScreen(o));
        }

        public static PlayerMove Player { get { return One<PlayerMove>(); } }

        /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
        public static bool Until(Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += 0.02f)
            {
                if (condition())
                    return true;
                Host.Frame();
            }
            return condition();
        }

        /// <summary>
        /// Every generated segment lays out this power-up: its spawn thresholds, cumulative over
        /// one draw, set as inspector values.
        /// </summary>
        public static Action OnlyPowerUp(CollectableManager.PowerUpType type)
        {
            return () =>
            {
                PowerUps p = One<WorldManager>().PowerUpManager;
                p.Probability = 1;
                p.LifeSpawnProbability = type == CollectableManager.PowerUpType.Life ? 1 : 0;
                p.BonusLevelSpawnProbability = type <= CollectableManager.PowerUpType.BonusLevel ? 1 : 0;
                p.DoublePointsSpawnProbability = type <= CollectableManager.PowerUpType.DoublePoints ? 1 : 0;
                p.CollectAllSpawnProbability = 1;
            };
        }

        /// <summary>Every WorldManager pick is this segment prototype (the debug default prefab).</summary>
        public static Action OnlySegment(int index)
        {
            return () =>
            {
                WorldManager world = One<WorldManager>();
                world.Debug_IsDefaultPrefabEnabled = true;
                world.Debug_DefaultPrefabNum = new[] { index };
            };
        }
    }
}
