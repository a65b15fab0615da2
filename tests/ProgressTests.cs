/*
 * Checks that progress is saved and follows the game's rules: level records, player totals,
 * unlocking with a star barrier, repair of damaged saved records, and object pooling. Some facts
 * play the full scene. There, Win opens the level selector, presses a level's button and shoots
 * forward, and Swipe acts on the success notification. Others call Load to bring up the managers
 * without a scene. Handing the data path from one StartGame to the next, after Host.Quit, stands
 * for a restart of the game with the same saved PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Infrastructures;
using Daldatix.PlayTheBall.UI.Views;
using Daldatix.PlayTheBall.UI.Widgets;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// This rich text is what the level selector shows in place of the next level while the
        /// barrier still needs one more star.
        /// </summary>
        const string OneStarNeeded = "<size=13>1</size>\nMore\nStar\nNeeded";

        static Transform Content(GameScene s) => s.uiController.GetView<LevelSelectorView>().transform.Find("Levels/Viewport/Content");

        static void Win(GameScene s, string level)
        {
            s.uiController.NavigateTo(s.uiController.GetView<LevelSelectorView>());
            // Two frames let the navigation take effect before the level's button is looked up and
            // clicked.
            Host.RunFrames(2);
            Content(s).Find(level).GetComponent<Button>().onClick.Invoke();
            // Three seconds load the level, and three more after the shot leave time for the win
            // and its notification before the caller asserts.
            Host.RunSeconds(3);
            Assert.Equal(level, s.gameController.levelName);
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(3);
        }

        static void Swipe(GameScene s, float dy)
        {
            var note = s.uiController.GetView<GamePanelView>().transform.Find("SucceededNotification").gameObject;
            // A positive dy swipes up from y 200; every call here passes 200, which moves on to
            // the next level.
            Host.Swipe(note, new Vector2(100, 200), new Vector2(100, 200 + dy));
            Host.RunSeconds(3);
        }

        [Fact]
        public void ProgressAndTheStarBarrierAreKeptAcrossRestarts()
        {
            var path = Support.NewProcess();
            // With a barrier every 2 levels needing one star, winning level 1 (no star) unlocks
            // level 2 and reaches the barrier. The child at index 2 is then the hint instead of
            // level 3.
            var s = Support.StartGame(path, 2);
            Win(s, "1");
            Assert.True(LevelManager.instance.starBarrierReached);
            Assert.Equal(OneStarNeeded, Content(s).GetChild(2).GetComponent<Text>().text);
            Host.Quit();

            // After the restart the barrier state and the hint come back from the saved data, and
            // level 3 stays locked.
            s = Support.StartGame(path, 2);
            Assert.True(LevelManager.instance.starBarrierReached);
            Assert.Equal(OneStarNeeded, Content(s).GetChild(2).GetComponent<Text>().text);
            Assert.False(LevelManager.instance.GetInfo("3").unlocked);
            // Level 2's win earns a star, which passes the barrier, so level 3 is unlocked and
            // listed.
            Win(s, "2");
            Assert.False(LevelManager.instance.starBarrierReached);
            Assert.Equal(new[] { "1", "2", "3" }, Content(s).Cast<Transform>().Select(t => t.name));
            Swipe(s, 200);
            Assert.Equal("3", s.gameController.levelName);
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(3);
            // Level 3 has no next level, so swiping on after it returns to the level selector and
            // the main-menu map.
            Swipe(s, 200);
            Assert.IsType<LevelSelectorView>(s.uiController.currentView);
            Assert.Equal("$MainMenu", s.gameController.levelName);
            Host.Quit();

            s = Support.StartGame(path);
            var player = PlayerManager.instance;
            Assert.Equal("80", s.uiController.mainMenu.transform.Find("Credits/Text").GetComponent<Text>().text);
            // Two 40-credit wins give 80 credits, and the two earned stars give two stars and two
            // crystals.
            Assert.Equal((80u, 2u, 2u), (player.totalCredits, player.stars, player.crystals));
            Assert.Equal((3, "3"), (LevelManager.instance.unlockedLevelCount, LevelManager.instance.lastPlayedLevel));
            var info = LevelManager.instance.GetInfo("3");
            Assert.Equal((true, 1u, 40u), (info.unlocked, info.stars, info.credits));
            var item = Content(s).Find("3");
            Assert.Equal("40", item.Find("Credits").GetComponent<Text>().text);
            Assert.Equal(1u, item.Find("Stars").GetComponent<Stars>().count);
        }

        /// <summary>
        /// Brings up the managers' saved data without a scene: skins first, then player data, gear,
        /// and the levels last.
        /// </summary>
        static void Load()
        {
            PlayerManager.instance.LoadSkins();
            PlayerManager.instance.LoadPlayerData();
            GearFactory.instance.Load();
            LevelManager.instance.Load();
        }

        [Fact]
        public void RecordsKeepTheBestOfEachAndFeedThePlayerTotals()
        {
            Support.NewProcess();
            Load();
            var levels = LevelManager.instance;
            var player = PlayerManager.instance;
            var events = new List<string>();
            levels.OnLevelStarsUpdated += (n, a, b) => events.Add("stars " + a + ">" + b);
            levels.OnLevelCreditsUpdated += (n, a, b) => events.Add("credits " + a + ">" + b);

            // Stars and credits each keep their own best. (2, 40) raises both, (3, 30) raises only
            // the stars, and (1, 55) raises only the credits. That gives four events and a record
            // of 3 stars and 55 credits that no single run reached.
            levels.UpdatePerformance("1", 2, 40);
            levels.UpdatePerformance("1", 3, 30);
            levels.UpdatePerformance("1", 1, 55);

            Assert.Equal(new[] { "stars 0>2", "credits 0>40", "stars 2>3", "credits 40>55" }, events);
            var info = levels.GetInfo("1");
            Assert.Equal((3u, 55u), (info.stars, info.credits));
            // The player totals follow the best values: 55 credits and 3 stars, with crystals
            // rising together with the stars.
            Assert.Equal((55u, 3u, 3u), (player.totalCredits, player.stars, player.crystals));
            // Each level's record is saved as JSON under the key "L:" plus the level's name.
            Assert.Equal("{\"unlocked\":true,\"credits\":55,\"stars\":3,\"tipPathPurchased\":false}", PlayerPrefs.GetString("L:1"));

            // Level 3 is the last level, so it has no next level, and asking for the unknown level
            // 4 throws.
            Assert.Equal(("2", null), (levels.GetNextLevel("1"), levels.GetNextLevel("3")));
            Assert.Throws<Exception>(() => levels.GetInfo("4"));
            // Creating the main-menu map leaves lastPlayedLevel alone, while creating level 3
            // records it and saves it under LastPlayedLevel; each created map is deactivated.
            levels.Create("$MainMenu").root.gameObject.SetActive(false);
            Assert.Equal("1", levels.lastPlayedLevel);
            levels.Create("3").root.gameObject.SetActive(false);
            Assert.Equal("3", PlayerPrefs.GetString("LastPlayedLevel"));
        }

        [Fact]
        public void UnlockingStopsAtTheStarBarrierUntilTheStarsAreThere()
        {
            Support.NewProcess();
            // An unreadable record for level 3 is replaced on load by a default locked one, which
            // is written back.
            PlayerPrefs.SetString("L:3", "oops");
            Load();
            var levels = LevelManager.instance;
            levels.starBarrierLevelCount = 2;
            levels.starBarrierRequisite = 1;
            var seen = new List<string>();
            levels.OnStarBarrierReached += () => seen.Add("reached");
            levels.OnStarBarrierPassed += () => seen.Add("passed");
            levels.OnLevelUnlocked += n => seen.Add(n);
            Assert.False(levels.GetInfo("3").unlocked);
            Assert.Equal("{\"unlocked\":false,\"credits\":0,\"stars\":0,\"tipPathPurchased\":false}", PlayerPrefs.GetString("L:3"));

            // From one unlocked level, the first try unlocks level 2 and reaches the barrier. A
            // second try fails because no star is there yet, and the count of 2 is saved.
            Assert.True(levels.TryUnlockNextLevel());
            Assert.True(levels.starBarrierReached);
            Assert.False(levels.TryUnlockNextLevel());
            Assert.Equal(2, PlayerPrefs.GetInt("UnlockedLevelCount"));

            // A star on level 2 passes the barrier and unlocks level 3; the event order is the
            // earlier unlock of 2 and the reach, then the pass and the unlock of 3.
            levels.UpdatePerformance("2", 1, 0);
            Assert.Equal(new[] { "2", "reached", "passed", "3" }, seen);
            Assert.Equal((3, false), (levels.unlockedLevelCount, levels.starBarrierReached));
            // Level 3 is the last level, so there is nothing left to unlock.
            Assert.False(levels.TryUnlockNextLevel());
        }

        [Fact]
        public void APlayerRecordIsRepairedOrReset()
        {
            Support.NewProcess();
            var player = PlayerManager.instance;
            player.LoadSkins();
            uint shown = 99;
            player.OnTotalCreditsChanged += c => shown = c;

            // An empty current skin and an empty purchase list are repaired to Default. The
            // credits event reports 5, and the repaired record is saved back.
            PlayerPrefs.SetString("PlayerData", "{\"totalCredits\":5,\"crystals\":2,\"currentSkin\":\"\",\"purchasedSkins\":[]}");
            player.LoadPlayerData();
            Assert.Equal((5u, 2u, 5u, "Default"), (player.totalCredits, player.crystals, shown, player.currentSkin));
            Assert.Equal(new[] { "Default" }, player.purchasedSkins);
            Assert.Contains("\"currentSkin\":\"Default\",\"purchasedSkins\":[\"Default\"]", PlayerPrefs.GetString("PlayerData"));

            // Unreadable saved data resets the credits and crystals to zero and the skin to
            // Default, and the event reports 0.
            PlayerPrefs.SetString("PlayerData", "{oops");
            player.LoadPlayerData();
            Assert.Equal((0u, 0u, 0u, "Default"), (player.totalCredits, player.crystals, shown, player.currentSkin));
            Assert.Equal(new[] { "Default" }, player.purchasedSkins);
        }

        [Fact]
        public void APoolReusesParkedObjectsUpToItsCapacity()
        {
            Support.NewProcess();
            int allocated = 0, reclaimed = 0;
            // The two callbacks count how often an object is handed out and how often one is taken
            // back to be parked; capacity is 2.
            var pool = new GameObjectPool(new GameObject("Thing"), g => allocated++, g => reclaimed++) { capacity = 2 };
            pool.Preallocate(2);
            pool.Preallocate(1);

            var parked = pool.Allocate();
            var second = pool.Allocate();
            var fresh = pool.Allocate();
            // Objects handed out are active and have no parent.
            Assert.True(parked.activeSelf && second.activeSelf && fresh.activeSelf && parked.transform.parent == null);
            pool.Release(second);
            pool.Release(parked);
            pool.Release(fresh);
            // The frame lets the destruction of the object that found the pool full take effect.
            Host.RunFrames(1);

            // Three objects were handed out, but only two were taken back: fresh was released
            // last, with the pool already full, and was destroyed.
            Assert.Equal((3, 2), (allocated, reclaimed));
            Assert.True(fresh == null);
            // Parked objects are deactivated.
            Assert.False(parked.activeSelf);
            // Of the two parked objects, the one released first is handed out again first.
            Assert.Same(second, pool.Allocate());
            // Dispose destroys the object still parked, while second, which is out of the pool,
            // survives.
            pool.Dispose();
            Host.RunFrames(1);
            Assert.True(parked == null);
            Assert.True(second != null);
        }
    }
}
