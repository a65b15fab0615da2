/*
 * Drives the level creator through its canvas buttons, toggles and input fields and through
 * simulated pointer drags, then checks the gears under mapRoot, the creator's mode and the
 * cameras. Open builds a new creator scene and can load a level, running frames so the UI settles;
 * Press invokes a button and runs one frame so its effect is visible to the next assertion. Gears
 * turns each placed gear into id@position/rotation text, so whole maps compare as string arrays.
 * The later tests enter play mode and check that the creator restarts games, records a tip path
 * and returns to the edited map on Stop.
 */
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.LevelCreator;
using Daldatix.PlayTheBall.LevelCreator.Gizmos;
using Daldatix.PlayTheBall.LevelCreator.Widgets;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LevelCreatorTests
    {
        /// <summary>
        /// Two gears, a camera distance of 12 and a one-point tipPath; a load must reproduce
        /// exactly these.
        /// </summary>
        const string Map = @"{""cameraDis"":12,""gears"":[{""id"":0,""pos"":{""x"":1,""y"":0,""z"":-5},""rot"":90},
            {""id"":1,""pos"":{""x"":2,""y"":0,""z"":6},""rot"":0}],""tipPath"":[{""x"":1,""y"":0.5,""z"":-5}]}";

        LevelCreatorScene s;
        LevelCreator c => s.creator;

        void Open(string level = null)
        {
            Support.NewProcess();
            s = LevelCreatorScene.Build();
            // Two frames let the new scene run its start-up before any level is loaded, and one
            // more frame follows the load.
            Host.RunFrames(2);
            if (level != null)
                c.LoadMapFrom(level);
            Host.RunFrames(1);
        }

        /// <summary>
        /// Paths are relative to the creator's Canvas; for example, Ui("Edit") finds Canvas/Edit.
        /// </summary>
        Transform Ui(string path) => c.transform.Find("Canvas/" + path);
        T Ui<T>(string path) => Ui(path).GetComponent<T>();
        bool Shown(string path) => Ui(path).gameObject.activeInHierarchy;

        void Press(string path)
        {
            // Invokes onClick without pointer events, then runs one frame so the handlers' effects
            // show.
            Ui<Button>(path).onClick.Invoke();
            Host.RunFrames(1);
        }

        /// <summary>
        /// Presses Confirm or Cancel on the open message box.
        /// </summary>
        void Answer(bool yes) => Press("MessageBox/Panel/" + (yes ? "Confirm" : "Cancel"));

        /// <summary>
        /// For example, gear 1 at (4, 0, 2) turned 135 degrees gives "1@(4.0, 0.0, 2.0)/135"; the
        /// angle is rounded so float noise does not matter.
        /// </summary>
        static string G(int id, Vector3 pos, float rot) => id + "@" + pos + "/" + Mathf.Round(rot);
        /// <summary>
        /// Children are read in hierarchy order, so gears placed in a different order count as a
        /// mismatch.
        /// </summary>
        string[] Gears() => c.mapRoot.Cast<Transform>().Select(t => G(t.GetComponent<GearSelector>().gearId, t.position, t.eulerAngles.y)).ToArray();

        /// <summary>
        /// A distance under 0.001 passes; the failure message shows both vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

        [Fact]
        public void MapOptionsLoadSaveAndClearThroughTheClipboard()
        {
            Open();
            // Invalid clipboard text comes first: Load opens the message box, and confirming
            // reports invalid data while the box stays open.
            GUIUtility.systemCopyBuffer = "no map";
            Press("Edit/MapOptions/Load");
            Assert.True(Shown("MessageBox"));
            Answer(true);
            Assert.StartsWith("地图数据无效", Ui<Text>("MessageBox/Panel/Text").text);
            // With valid data now in the clipboard, confirming the same box again loads it and
            // closes the box.
            GUIUtility.systemCopyBuffer = Map;
            Answer(true);
            Assert.False(Shown("MessageBox"));
            var loaded = Gears();
            Assert.Equal(new[] { "0@(1.0, 0.0, -5.0)/90", "1@(2.0, 0.0, 6.0)/0" }, loaded);
            Assert.Equal(12, s.mainCamera.orthographicSize);
            Assert.Single(c.tipPath);

            // The clipboard is emptied so that only Save can fill it.
            GUIUtility.systemCopyBuffer = "";
            Press("Edit/MapOptions/Save");
            // Parsing the saved clipboard JSON back must give the same gears, camera distance and
            // tip path.
            var saved = JsonUtility.FromJson<MapData>(GUIUtility.systemCopyBuffer);
            Assert.Equal(loaded, saved.gears.Select(g => G(g.id, g.pos, g.rot)));
            Assert.Equal(12, saved.cameraDis);
            Assert.Equal(c.tipPath, saved.tipPath);

            // Cancelling the clear keeps both gears; confirming removes them.
            Press("Edit/MapOptions/Clear");
            Answer(false);
            Assert.Equal(2, c.mapRoot.childCount);
            Press("Edit/MapOptions/Clear");
            Answer(true);
            Assert.Equal(0, c.mapRoot.childCount);

            // The clipboard still holds the saved map, so Load restores it.
            Press("Edit/MapOptions/Load");
            Answer(true);
            Assert.Equal(loaded, Gears());
            c.LoadMapFrom("Levels/GameLevels/2");
            Host.RunFrames(1);
            // Cancelling the load keeps level 2's three gears, three-point tip path and distance
            // of 10.
            Press("Edit/MapOptions/Load");
            Answer(false);
            Assert.Equal(new[] { 0, 3, 1 }, c.mapRoot.Cast<Transform>().Select(t => t.GetComponent<GearSelector>().gearId));
            Assert.Equal(3, c.tipPath.Count);
            Assert.Equal(10, c.cameraDistance);
        }

        [Fact]
        public void GearsArePlacedFromTheListConfirmedAndCancelled()
        {
            Open();
            Press("Edit/GearSelectPanel/GearListButton");
            Assert.True(Shown("Edit/GearSelectPanel/GearList"));
            var items = Ui("Edit/GearSelectPanel/GearList/Viewport/Content").Cast<Transform>().ToList();
            // The list has one item for each gear prefab.
            Assert.Equal(GearFactory.instance.prefabs.Count, items.Count);
            // Picks the item by its displayed name; Single fails if no item or several items
            // match.
            items.Single(t => t.Find("Name").GetComponent<Text>().text == "水晶").GetComponent<Button>().onClick.Invoke();
            Host.RunFrames(1);

            Assert.False(Shown("Edit/GearSelectPanel/GearList"));
            // Choosing it closes the list, enters Place mode with gear id 3 and hides the edit UI
            // and the delete gizmo.
            Assert.Equal((LevelCreatorMode.Place, 3), (c.mode, c.placingGearId));
            Assert.True(Shown("Place/Panel") && !Shown("Edit") && !Shown("Gizmos/Delete"));
            var proxy = c.selectedGear;
            Assert.Equal(LayerMask.NameToLayer("Forefront"), proxy.layer);
            // Dragging from y 0.6 to (3, 0.6, 2) moves the proxy to (3, 0, 2) on the ground.
            Pointer.Drag(new Vector3(0, 0.6f, 0), new Vector3(3, 0.6f, 2));
            Near(new Vector3(3, 0, 2), proxy.transform.position);

            Press("Place/Panel/Confirm");
            Assert.Equal(new[] { "3@(3.0, 0.0, 2.0)/0" }, Gears());
            Assert.Equal(LevelCreatorMode.Place, c.mode);
            // Confirm destroys the proxy, adds the real gear and selects a new gear at the same
            // spot, staying in Place mode.
            Assert.True(proxy == null && c.selectedGear != null);
            Near(new Vector3(3, 0, 2), c.selectedGear.transform.position);
            // Cancel returns to Edit with nothing selected and only the confirmed gear placed.
            Press("Place/Panel/Cancel");
            Assert.Equal(LevelCreatorMode.Edit, c.mode);
            Assert.Null(c.selectedGear);
            Assert.Single(Gears());
            Assert.True(Shown("Edit") && !Shown("Place/Panel") && Shown("Gizmos/Delete"));
        }

        [Fact]
        public void AGearIsSelectedByPointerDraggedRotatedAndDeleted()
        {
            Open("Levels/GameLevels/1");
            var dest = c.mapRoot.GetChild(1).gameObject;
            // A drag that starts and ends at the same point selects the gear under it.
            Pointer.Drag(new Vector3(0, 0.5f, 6), new Vector3(0, 0.5f, 6));
            Assert.Same(dest, c.selectedGear);
            Pointer.Drag(new Vector3(0, 0.5f, 6), new Vector3(2.3f, 0.5f, 4.4f));
            Near(new Vector3(2.3f, 0, 4.4f), dest.transform.position);
            // Snapping is on with grid size 2; the later text "0" does not replace it, so the size
            // stays 2.
            Ui<Toggle>("Gizmos/TranslatePanel/Snapping").isOn = true;
            var size = Ui<InputField>("Gizmos/TranslatePanel/GridSize");
            size.text = "2";
            size.text = "0";
            Assert.Equal(2, ((TranslateGizmo)c.activeGizmo).gridSize);
            // The drag ends at (3.5, 1.2); with grid 2, 3.5/2 = 1.75 rounds to 2 and 1.2/2 = 0.6
            // rounds to 1, giving (4, 0, 2).
            Pointer.Drag(new Vector3(2.3f, 0.5f, 4.4f), new Vector3(3.5f, 0.5f, 1.2f));
            Near(new Vector3(4, 0, 2), dest.transform.position);
            // Pressing on the gear and moving the mouse far off to x 100000 must leave the gear
            // where it was.
            Pointer.Press(new Vector3(4, 0.5f, 2));
            Host.MouseMove(new Vector2(1e5f, 0));
            Host.RunFrames(1);
            Pointer.Release();
            Near(new Vector3(4, 0, 2), dest.transform.position);

            Host.Click(Ui("Gizmos/Rotate").gameObject);
            var angle = Ui<InputField>("Gizmos/RotatePanel/RotationValue");
            // Turn left from 0 gives 315, a 45 degree step wrapped into the 0 to 360 range.
            Press("Gizmos/RotatePanel/TurnLeft");
            Assert.Equal("315", angle.text);
            Ui<Toggle>("Gizmos/RotatePanel/EnterRotation").isOn = true;
            Assert.True(angle.gameObject.activeSelf);
            angle.text = "100";
            Assert.Equal(100, dest.transform.eulerAngles.y, 3);
            // Turn right from the typed 100 gives 135, the next multiple of 45, not 145.
            Press("Gizmos/RotatePanel/TurnRight");
            Assert.Equal("135", angle.text);
            Assert.Equal(new[] { "0@(0.0, 0.0, -6.0)/0", "1@(4.0, 0.0, 2.0)/135" }, Gears());

            // Delete destroys the selected gear and clears the selection, leaving one gear.
            Host.Click(Ui("Gizmos/Delete").gameObject);
            Host.RunFrames(1);
            Assert.True(dest == null && c.selectedGear == null);
            Assert.Equal(1, c.mapRoot.childCount);
        }

        [Fact]
        public void GizmoTogglesSwitchOneGizmoOnTheSelectedGear()
        {
            Open("Levels/GameLevels/1");
            var toggles = new[] { "Translate", "Rotate", "Delete" }.Select(n => Ui<Toggle>("Gizmos/" + n)).ToArray();
            // Encodes the three toggle states as digits; for example, "010" means only Rotate is
            // on.
            string On() => string.Concat(toggles.Select(t => t.isOn ? 1 : 0));
            // Translate is the default gizmo; with nothing selected, its object and panel stay
            // hidden.
            var translate = Assert.IsType<TranslateGizmo>(c.activeGizmo);
            Assert.Equal("100", On());
            Assert.False(translate.gameObject.activeSelf || Shown("Gizmos/TranslatePanel"));

            var gear = c.mapRoot.GetChild(0).gameObject;
            // Setting selectedGear hands the gear to the active gizmo and moves the gizmo's view
            // onto the gear.
            c.selectedGear = gear;
            Assert.Same(gear, translate.target);
            Assert.True(Shown("Gizmos/TranslatePanel"));
            Near(gear.transform.position, translate.transform.Find("View").position);

            Host.Click(toggles[1].gameObject);
            var rotate = Assert.IsType<RotateGizmo>(c.activeGizmo);
            Assert.Equal("010", On());
            Assert.Same(gear, rotate.target);
            Assert.Null(translate.target);
            Assert.True(Shown("Gizmos/RotatePanel") && !Shown("Gizmos/TranslatePanel"));
            // Clicking the toggle that is already on does not turn it off.
            Host.Click(toggles[1].gameObject);
            Assert.Equal("010", On());
            Assert.Same(rotate, c.activeGizmo);

            // Activating a gizmo from code updates the toggles as well.
            c.ActivateGizmo<TranslateGizmo>();
            Assert.Equal("100", On());
            Assert.Same(gear, translate.target);
            c.selectedGear = null;
            Assert.True(translate.target == null && !Shown("Gizmos/TranslatePanel"));

            // Confirming a placement outside Place mode throws.
            Assert.Throws<System.Exception>(() => c.ConfirmPlacement());
            c.StartPlacement(4);
            var proxy = c.selectedGear;
            // Clearing during placement returns to Edit, destroys the proxy, re-enables the main
            // camera's raycaster and disables the placement raycaster.
            c.ClearMap();
            Assert.True(c.mode == LevelCreatorMode.Edit && c.selectedGear == null && proxy == null);
            Assert.True(s.mainCamera.GetComponent<PhysicsRaycaster>().enabled && !c.placingGearRaycaster.enabled);
            Assert.Equal(0, c.mapRoot.childCount);
        }

        [Fact]
        public void CameraViewDistanceAndGridFollowTheOptions()
        {
            Open();
            var distance = Ui<Slider>("Edit/CameraOptions/DistanceValue");
            Assert.Equal(10, distance.value);
            // Both cameras follow the slider's distance.
            distance.value = 12;
            Assert.Equal(new[] { 12f, 12f }, new[] { s.mainCamera, s.forefrontCamera }.Select(k => k.orthographicSize));
            // The first press switches to top view, with the forefront camera at (0, 20, 0) and
            // the main camera size at 12 × 1.414.
            Press("Edit/CameraOptions/ViewAngle");
            Assert.Equal((ViewAngle.Top, "顶视"), (c.viewAngle, Ui<Text>("Edit/CameraOptions/ViewAngle/Text").text));
            Near(new Vector3(0, 20, 0), s.forefrontCamera.transform.position);
            Assert.Equal(12 * 1.414f, s.mainCamera.orthographicSize, 3);
            // The second press switches to side view, with the main camera at (-20, 20, -20) and
            // its size back at 12.
            Press("Edit/CameraOptions/ViewAngle");
            Assert.Equal((ViewAngle.Side, "侧视"), (c.viewAngle, Ui<Text>("Edit/CameraOptions/ViewAngle/Text").text));
            Near(new Vector3(-20, 20, -20), s.mainCamera.transform.position);
            Assert.Equal(12, s.mainCamera.orthographicSize, 3);

            var ground = s.ground.GetComponent<Renderer>();
            var plain = ground.sharedMaterial;
            var grid = Ui<Toggle>("Edit/EditorOptions/ShowGrid");
            // Showing the grid sets a material named Grid; hiding it brings back the same original
            // material instance.
            grid.isOn = true;
            Assert.Equal("Grid", ground.sharedMaterial.name);
            grid.isOn = false;
            Assert.Same(plain, ground.sharedMaterial);
        }

        [Fact]
        public void TheTextBoxReturnsTheTypedTextOnConfirm()
        {
            Open();
            var first = new TextBoxResult();
            // The coroutine shows the box; Confirm fills the result with true and the typed text
            // and hides the box.
            c.StartCoroutine(c.ShowTextBox("Name?", first));
            Assert.Equal("Name?", Ui<Text>("TextBox/Panel/Text").text);
            Ui<InputField>("TextBox/Panel/InputField").text = "level 7";
            Press("TextBox/Panel/Confirm");
            Assert.Equal((true, "level 7"), (first.confirmed, first.content));
            Assert.False(Shown("TextBox"));

            var second = new TextBoxResult();
            // A new box starts with an empty input field; Cancel leaves confirmed false and
            // content null.
            c.StartCoroutine(c.ShowTextBox("Again?", second));
            Assert.Equal("", Ui<InputField>("TextBox/Panel/InputField").text);
            Press("TextBox/Panel/Cancel");
            Assert.Equal((false, null), (second.confirmed, second.content));
        }

        [Fact]
        public void TheFirstPlayEndsAsLostAndRestartsWhenTheBallLeavesTheView()
        {
            Open("Levels/GameLevels/1");
            var g = s.gameController;
            Press("Edit/MapOptions/Play");
            Host.RunSeconds(2);
            var played = g.map.root;
            var lost = false;
            g.onGameEnd.AddListener(r => lost = !r.success);
            // Shooting left sends the ball out of view; within four seconds a loss is reported,
            // the old map root is destroyed and a new game puts the ball 0.5 above the birth
            // point.
            Pointer.Shoot(Vector3.left);
            Host.RunSeconds(4);
            Assert.True(lost && g.playing && played == null);
            Near(g.map.birthPoint.transform.position + new Vector3(0, 0.5f, 0), g.birthPointSphere.transform.position);
        }

        [Fact]
        public void PlayRestartsAfterEachEndRecordsThePathAndStopReturnsToTheMap()
        {
            Open("Levels/GameLevels/1");
            var g = s.gameController;
            var before = Gears();
            Press("Edit/MapOptions/Play");
            Assert.True(c.mode == LevelCreatorMode.Play && Shown("Play") && !Shown("Edit"));
            // While a game runs, the edited map under mapRoot is hidden.
            Assert.True(g.playing && !c.mapRoot.gameObject.activeSelf);
            Host.RunSeconds(2);
            var played = g.map.root;

            // A forward shot wins within a second; the finished map stays for one more second and
            // is replaced during the third.
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(1);
            Assert.True(!g.playing && played != null);
            Host.RunSeconds(1);
            Assert.True(played != null);
            Host.RunSeconds(1);
            Assert.True(g.playing && played == null);
            played = g.map.root;

            // A lost shot is followed by a restart within two seconds.
            Pointer.Shoot(Vector3.left);
            Host.RunSeconds(2);
            Assert.True(g.playing && played == null);

            var recorded = 0;
            var record = Ui("Play/PathRecord");
            record.GetComponent<Daldatix.PlayTheBall.LevelCreator.Play.PathRecordToggle>().onRecorded.AddListener(() => recorded++);
            // With recording on, the next shot records once, and tipPath then holds a single point
            // with z between 4.5 and 5.5.
            record.GetComponent<Toggle>().isOn = true;
            Host.RunSeconds(2);
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(1);
            Assert.Equal(1, recorded);
            var hit = Assert.Single(c.tipPath);
            Assert.InRange(hit.z, 4.5f, 5.5f);

            Host.RunSeconds(3);
            Pointer.Shoot(Vector3.forward);
            Host.RunFrames(5);
            // Stopping a few frames into a new shot records nothing more; it returns to Edit with
            // no game map, physics auto simulation off, the raycaster mask at -1 (all layers) and
            // the gears as they were.
            Press("Play/Stop");
            Assert.Equal(1, recorded);
            Assert.True(c.mode == LevelCreatorMode.Edit && Shown("Edit") && !Shown("Play"));
            Assert.True(!g.playing && g.map == null && c.mapRoot.gameObject.activeSelf && !Physics.autoSimulation);
            Assert.Equal(-1, (int)s.mainCamera.GetComponent<PhysicsRaycaster>().eventMask);
            Assert.Equal(before, Gears());
        }

        [Fact]
        public void StopDuringTheWinPauseLeavesTheEditorAlone()
        {
            Open("Levels/GameLevels/1");
            var g = s.gameController;
            Press("Edit/MapOptions/Play");
            Host.RunSeconds(2);
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(1);
            // Stop is pressed one second after the winning shot; three seconds later the editor
            // must be in Edit with no game running and no logged exception.
            Press("Play/Stop");
            Host.RunSeconds(3);
            Assert.True(c.mode == LevelCreatorMode.Edit && !g.playing && g.map == null);
            Assert.DoesNotContain(Debug.logged, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void GameStarterPlaysTheMapLaidOutUnderItsRoot()
        {
            Open();
            // The creator is destroyed and physics auto simulation is turned on by hand, so only
            // the starter drives the game.
            Object.DestroyImmediate(c.gameObject);
            Physics.autoSimulation = true;
            var root = new GameObject("Level").transform;
            // The root stays inactive, and the game's map root must be a different object from it.
            root.gameObject.SetActive(false);
            // Prefab 0 goes at z -6 and prefab 1 at z 6; the ball is expected at (0, 0.5, -6),
            // above the first.
            foreach (var (id, z) in new[] { (0, -6), (1, 6) })
                Object.Instantiate(GearFactory.instance.prefabs[id], new Vector3(0, 0, z), Quaternion.identity, root);
            var starter = new GameObject("GameStarter").AddComponent<GameStarter>();
            starter.map = root;
            Host.RunSeconds(1);

            var g = s.gameController;
            Assert.True(g.playing);
            Assert.NotSame(root, g.map.root);
            Near(new Vector3(0, 0.5f, -6), g.birthPointSphere.transform.position);
            var won = false;
            g.onGameEnd.AddListener(r => won = r.success);
            Pointer.Shoot(Vector3.forward);
            Host.RunSeconds(1);
            Assert.True(won);
        }
    }
}
