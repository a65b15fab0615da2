/*
 * Launches the game and checks what the player first sees: the main menu view with a credit
 * display of 0, the menu map built under the map root, and a level selector that lists levels 1, 2
 * and 3, with level 1 unlocked and level 2 locked.
 */
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void LaunchReachesTheMainMenuWithTheLevelsListed()
        {
            var scene = Support.StartGame();

            Assert.IsType<MainMenuView>(scene.uiController.currentView);
            Assert.Equal("0", scene.uiController.mainMenu.transform.Find("Credits/Text").GetComponent<Text>().text);
            Assert.Equal("$MainMenu", scene.gameController.levelName);
            Assert.True(scene.gameController.map.root.childCount > 0);
            // Unity's == treats a destroyed object as null, so the launch controller is gone once
            // the menu is up.
            Assert.True(scene.launchController == null);

            var content = scene.uiController.GetView<LevelSelectorView>().transform.Find("Levels/Viewport/Content");
            var items = content.Cast<Transform>().Select(t => t.name).ToList();
            Assert.Equal(new[] { "1", "2", "3" }, items);
            Assert.True(LevelManager.instance.GetInfo("1").unlocked);
            Assert.False(LevelManager.instance.GetInfo("2").unlocked);
        }
    }
}
