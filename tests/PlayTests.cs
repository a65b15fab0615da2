using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Player;
using Daldatix.PlayTheBall.UI.Views;
using Daldatix.PlayTheBall.UI.Widgets;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PlayTests
    {
        // A press on the ground `near` units from the resting ball toward `dir` and a move to `far`; then the release.
        public static void Aim(Vector3 dir, float near = 3.5f, float far = 4f)
        {
            var ball = Launcher.selected.targetRigidbody.transform.position;
            Host.MouseDown(Host.ScreenPoint(ball + dir * near));
            Host.RunFrames(1);
            Host.MouseMove(Host.ScreenPoint(ball + dir * far));
            Host.RunFrames(1);
        }

        public static void Release()
        {
            Host.MouseUp(Input.mousePosition);
            Host.RunFrames(1);
        }

        public static void Shoot(Vector3 dir, float near = 3.5f, float far = 4f) { Aim(dir, near, far); Release(); }

        static string Text(Component c, string path) => c.transform.Find(path).GetComponent<Text>().text;

        static void AssertResting(GameScene s)
        {
            var ball = s.gameController.birthPointSphere;
            Assert.Equal(s.gameController.map.birthPoint.transform.position + new Vector3(0, 0.5f, 0), ball.transform.position);
            Assert.True(ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Same(ball.GetComponentInChildren<Launcher>(), Launcher.selected);
        }

        static GameScene PlayFromMenu()
        {
            var s = Support.StartGame();
            ((MainMenuView)s.uiController.mainMenu).PlayLastLevel();
            Host.RunSeconds(3);
            return s;
        }

        [Fact]
        public void WinSavesTheRecordUnlocksAndSwipesOn()
        {
            var s = PlayFromMenu();
            var panel = Assert.IsType<GamePanelView>(s.uiController.currentView);
            var note = panel.transform.Find("SucceededNotification");
            Assert.Equal("LEVEL 1", Text(panel, "LevelHint/Name"));
            AssertResting(s);
            var launchSound = s.gameAudios.launcher_Launch.playCount;

            Shoot(Vector3.forward);
            var ball = s.gameController.importantRigidbodies.Single();
            Assert.False(ball.isKinematic);
            Assert.True(Vector3.Distance(new Vector3(0, 0, 16), ball.velocity) < 1e-3f);
            Assert.Equal(launchSound + 1, s.gameAudios.launcher_Launch.playCount);
            Host.RunSeconds(1);
            Assert.False(s.gameController.playing);
            Assert.True(LevelManager.instance.GetInfo("2").unlocked);
            Assert.Equal(1, s.gameAudios.level_Succeeded.playCount);
            Assert.False(note.gameObject.activeSelf);
            Host.RunSeconds(1);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal("LEVEL 1", Text(note, "LevelName"));

            Host.Swipe(note.gameObject, new Vector2(100, 100), new Vector2(100, 300));
            Host.RunSeconds(3);
            Assert.Equal("2", s.gameController.levelName);
            Assert.Equal("LEVEL 2", Text(panel, "LevelHint/Name"));
            Assert.Equal("2", LevelManager.instance.lastPlayedLevel);
            AssertResting(s);

            Shoot(Vector3.forward);
            Host.RunSeconds(3);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal("+1", Text(note, "NewStars"));
            Assert.Equal("40", Text(note, "Credits"));
            var info = LevelManager.instance.GetInfo("2");
            Assert.Equal((1u, 40u), (info.stars, info.credits));
            Assert.True(LevelManager.instance.GetInfo("3").unlocked);
            Assert.Equal((40u, 1u, 1u), (PlayerManager.instance.totalCredits, PlayerManager.instance.stars, PlayerManager.instance.crystals));

            Host.Swipe(note.gameObject, new Vector2(100, 300), new Vector2(100, 100));
            Host.RunSeconds(3);
            Assert.Equal("2", s.gameController.levelName);
            AssertResting(s);
            Assert.Equal(3, LevelManager.instance.unlockedLevelCount);
        }

        [Fact]
        public void ABallLeavingTheViewFailsAndRestarts()
        {
            var s = PlayFromMenu();
            var root = s.gameController.map.root;
            Shoot(Vector3.left);
            Host.RunSeconds(3);
            Assert.Equal(1, s.gameAudios.level_Failed.playCount);
            Assert.True(root == null);
            Assert.True(s.gameController.playing);
            Assert.Equal("1", s.gameController.levelName);
            AssertResting(s);
            Assert.False(LevelManager.instance.GetInfo("2").unlocked);
        }
    }
}
