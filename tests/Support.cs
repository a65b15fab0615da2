using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Localization;
using Daldatix.PlayTheBall.UI.Views;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test runs as a fresh start of the game: a new scene, new PlayerPrefs (or those of an earlier
    // run when its data path is given) and the game's singletons as a new process has them.
    static class Support
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "ptb-tests");

        // The PlayerPrefs folders of an earlier run go.
        static Support()
        {
            if (Directory.Exists(DataRoot))
                Directory.Delete(DataRoot, true);
        }

        public static string NewProcess(string dataPath = null)
        {
            dataPath = dataPath ?? Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
            Host.Reset(dataPath);
            // Statics of the game's classes (and the plug-ins built with them) start anew too.
            foreach (var type in typeof(GameController).Assembly.GetTypes())
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.IsLiteral || type.IsGenericTypeDefinition)
                        continue;
                    if (field.GetValue(null) is IList list)
                        list.Clear();
                    else if (!field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            // LevelManager before PlayerManager: PlayerManager's constructor listens to it.
            foreach (var singleton in new object[] { LevelManager.instance, PlayerManager.instance, Settings.instance,
                GearFactory.instance, LanguageManager.instance })
            {
                foreach (var field in singleton.GetType().GetFields(Members))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                        field.SetValue(singleton, null);
                singleton.GetType().GetConstructor(Members, null, Type.EmptyTypes, null).Invoke(singleton, null);
            }
            return dataPath;
        }

        // Starts the Game scene and runs it until the main menu shows; a star barrier, when given, falls every
        // `barrier` levels, one star per step.
        public static GameScene StartGame(string dataPath = null, int barrier = 0)
        {
            NewProcess(dataPath);
            if (barrier > 0)
            {
                LevelManager.instance.starBarrierLevelCount = barrier;
                LevelManager.instance.starBarrierRequisite = 1;
            }
            var scene = GameScene.Build();
            Host.RunSeconds(3);
            return scene;
        }

        // Plays the last level from the main menu.
        public static GameScene PlayFromMenu()
        {
            var s = StartGame();
            ((MainMenuView)s.uiController.mainMenu).PlayLastLevel();
            Host.RunSeconds(3);
            Assert.IsType<GamePanelView>(s.uiController.currentView);
            return s;
        }

        public static string Text(Component c, string path) => c.transform.Find(path).GetComponent<Text>().text;
    }
}
