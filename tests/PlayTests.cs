/*
 * Drives the Game scene end to end through simulated pointer input. Pointer turns ground positions
 * into screen-space mouse events and runs one frame after each. The PlayTests facts use it to
 * launch the resting ball, then run the host clock forward to observe a win, a failure and
 * launcher selection. Each fact starts from Support.PlayFromMenu, so the scene, saved data and
 * singletons are fresh. AssertResting checks the state every level starts in: the ball half a unit
 * above the birth point, kinematic, with its own launcher selected.
 */
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Player;
using Daldatix.PlayTheBall.UI.Views;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The player's pointer on the ground of the Game scene.
    static class Pointer
    {
        /// <summary>
        /// Press and Move take world positions on the ground and convert them with
        /// Host.ScreenPoint. The single frame after each event lets the game's input handling see
        /// it before the next event arrives.
        /// </summary>
        public static void Press(Vector3 at) { Host.MouseDown(Host.ScreenPoint(at)); Host.RunFrames(1); }
        public static void Move(Vector3 to) { Host.MouseMove(Host.ScreenPoint(to)); Host.RunFrames(1); }

        // A press on the ground `near` units from the selected launcher's ball toward `dir` and a move to `far`; then the release.
        public static void Aim(Vector3 dir, float near = 3.5f, float far = 4f)
        {
            // The ball's height is dropped so the press lands on the ground plane under the ball.
            // With the defaults the press is 3.5 units out along dir, and the drag moves half a
            // unit further.
            var ball = Launcher.selected.targetRigidbody.transform.position;
            ball.y = 0;
            Press(ball + dir * near);
            Move(ball + dir * far);
        }

        public static void Release()
        {
            // The mouse is released wherever the last Move left it, so Release only makes sense
            // after a Press and Move; the following frame lets the launcher act on the release.
            Host.MouseUp(Input.mousePosition);
            Host.RunFrames(1);
        }

        public static void Shoot(Vector3 dir, float near = 3.5f, float far = 4f) { Aim(dir, near, far); Release(); }

        public static void Drag(Vector3 from, Vector3 to) { Press(from); Move(to); Release(); }
    }

    public class PlayTests
    {
        /// <summary>
        /// The position must match exactly, with no tolerance, and the launcher found under the
        /// ball must be the very object held in Launcher.selected.
        /// </summary>
        static void AssertResting(GameScene s)
        {
            var ball = s.gameController.birthPointSphere;
            Assert.Equal(s.gameController.map.birthPoint.transform.position + new Vector3(0, 0.5f, 0), ball.transform.position);
            Assert.True(ball.GetComponent<Rigidbody>().isKinematic);
            Assert.Same(ball.GetComponentInChildren<Launcher>(), Launcher.selected);
        }

        [Fact]
        public void WinSavesTheRecordUnlocksAndSwipesOn()
        {
            var s = Support.PlayFromMenu();
            var panel = Assert.IsType<GamePanelView>(s.uiController.currentView);
            var note = panel.transform.Find("SucceededNotification");
            Assert.Equal("LEVEL 1", Support.Text(panel, "LevelHint/Name"));
            AssertResting(s);
            var launchSound = s.gameAudios.launcher_Launch.playCount;

            Pointer.Shoot(Vector3.forward);
            // Single throws unless the ball is the only important rigidbody once the shot is
            // taken.
            var ball = s.gameController.importantRigidbodies.Single();
            Assert.False(ball.isKinematic);
            // A forward shot with the default 3.5/4 press and drag gives a launch velocity of (0,
            // 0, 16) to within 1e-3.
            Assert.True(Vector3.Distance(new Vector3(0, 0, 16), ball.velocity) < 1e-3f);
            Assert.Equal(launchSound + 1, s.gameAudios.launcher_Launch.playCount);
            // After one second the level is already won and level 2 unlocked, but the success
            // notification stays hidden until one more second has run.
            Host.RunSeconds(1);
            Assert.False(s.gameController.playing);
            Assert.True(LevelManager.instance.GetInfo("2").unlocked);
            Assert.Equal(1, s.gameAudios.level_Succeeded.playCount);
            Assert.False(note.gameObject.activeSelf);
            Host.RunSeconds(1);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal("LEVEL 1", Support.Text(note, "LevelName"));

            // Swiping up on the notification, from y 100 to 300, moves on to level 2, which is
            // then marked as the last played level.
            Host.Swipe(note.gameObject, new Vector2(100, 100), new Vector2(100, 300));
            Host.RunSeconds(3);
            Assert.Equal("2", s.gameController.levelName);
            Assert.Equal("LEVEL 2", Support.Text(panel, "LevelHint/Name"));
            Assert.Equal("2", LevelManager.instance.lastPlayedLevel);
            AssertResting(s);

            // This is level 2's first record, so the notification shows one new star and 40
            // credits. The player totals become 40 credits, one star and one crystal.
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(3);
            Assert.True(note.gameObject.activeSelf);
            Assert.Equal("+1", Support.Text(note, "NewStars"));
            Assert.Equal("40", Support.Text(note, "Credits"));
            var info = LevelManager.instance.GetInfo("2");
            Assert.Equal((1u, 40u), (info.stars, info.credits));
            Assert.True(LevelManager.instance.GetInfo("3").unlocked);
            Assert.Equal((40u, 1u, 1u), (PlayerManager.instance.totalCredits, PlayerManager.instance.stars, PlayerManager.instance.crystals));

            // Swiping down instead replays the same level, as the level name staying "2" shows,
            // while the unlock of level 3 is kept.
            Host.Swipe(note.gameObject, new Vector2(100, 300), new Vector2(100, 100));
            Host.RunSeconds(3);
            Assert.Equal("2", s.gameController.levelName);
            AssertResting(s);
            Assert.Equal(3, LevelManager.instance.unlockedLevelCount);
        }

        [Fact]
        public void ABallLeavingTheViewFailsAndRestarts()
        {
            var s = Support.PlayFromMenu();
            var root = s.gameController.map.root;
            var destroyed = false;
            s.gameController.birthPointSphere.GetComponent<Sphere>().onDestroyed.AddListener(() => destroyed = true);
            // A shot to the left carries the ball out of view. The sphere is destroyed, the
            // failure sound plays once, and the same level is rebuilt and playing again, with
            // level 2 still locked.
            Pointer.Shoot(Vector3.left);
            Host.RunSeconds(3);
            Assert.True(destroyed);
            Assert.Equal(1, s.gameAudios.level_Failed.playCount);
            // Unity's overloaded == reports a destroyed object as null, which is how the old map
            // root is shown to be gone.
            Assert.True(root == null);
            Assert.True(s.gameController.playing);
            Assert.Equal("1", s.gameController.levelName);
            AssertResting(s);
            Assert.False(LevelManager.instance.GetInfo("2").unlocked);
        }

        [Fact]
        public void OnlyTheSelectedLauncherLaunchesAndOnlyBeyondItsRadius()
        {
            var s = Support.PlayFromMenu();
            var ball = s.gameController.birthPointSphere.GetComponent<Rigidbody>();
            var launcher = Launcher.selected;
            var track = Object.FindObjectOfType<LauncherView>().transform.Find("TrackIndicator").gameObject;

            // A press 1 unit from the ball, dragged to 2, stays within the launcher's radius, so
            // no launch happens; the kinematic check further down confirms it.
            Pointer.Shoot(Vector3.forward, 1, 2);
            // A valid aim shows the track indicator, and moving the pointer back to 1 unit from
            // the ball hides it again.
            Pointer.Aim(Vector3.forward);
            Assert.True(track.activeSelf);
            var p = ball.transform.position;
            Pointer.Move(p + Vector3.forward);
            Assert.False(track.activeSelf);
            Pointer.Release();
            // With no launcher selected, even a press and drag 4 to 5 units out launches nothing.
            Launcher.selected = null;
            Pointer.Press(p + Vector3.forward * 4);
            Pointer.Move(p + Vector3.forward * 5);
            Pointer.Release();
            Assert.True(ball.isKinematic && launcher != null);

            // Clicking the launcher selects it again and plays the click sound once.
            Host.Click(launcher.gameObject);
            Assert.Same(launcher, Launcher.selected);
            Assert.Equal(1, s.gameAudios.button_Click.playCount);
            // The press here starts at the first destination instead of near the ball. The release
            // after a move to 4 units forward still launches at 16 along z, to three decimals.
            Pointer.Press(s.gameController.map.destinations[0].transform.position);
            Pointer.Move(p + Vector3.forward * 4);
            Pointer.Release();
            Assert.Equal(16, ball.velocity.z, 3);
        }
    }
}
