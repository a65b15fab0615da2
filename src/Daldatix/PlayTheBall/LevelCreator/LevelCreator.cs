/*
 * Runs the level editor as a singleton with three modes, Edit, Place and Play, and each mode shows
 * its own UI root. The selected gear and the active gizmo are coupled: when both are set, the
 * gizmo is activated on the gear, and changing either one deactivates the gizmo first. Entering
 * Play or Place registers a one-shot onModeChanged handler that undoes that mode's setup, so any
 * later mode change tears the mode down, including the changes made by load and clear. Maps are
 * built from JSON by the map loader, saved to the clipboard as JSON, and play-tested through the
 * game controller with physics running only during play.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Daldatix.PlayTheBall.LevelCreator.Widgets;
using Daldatix.PlayTheBall.LevelCreator.Gizmos;
using Debug = UnityEngine.Debug;

namespace Daldatix.PlayTheBall.LevelCreator
{
    public class LevelCreator : MonoBehaviour
    {
        public static LevelCreator instance { get; private set; }

        [Tooltip("地图的根节点。")]
        public Transform mapRoot;

        [Tooltip("弹出的消息窗口。")]
        public MessageBoxController messageBox;

        [Tooltip("弹出的文本窗口。")]
        public TextBoxController textBox;

        [Header("Edit Mode")]
        [Tooltip("编辑模式下的 UI。")]
        public Transform editModeUI;

        [Tooltip("编辑工具配置列表。")]
        public List<GizmoConfig> gizmos;

        [Header("Place Mode")]
        [Tooltip("放置模式下的 UI。")]
        public Transform placeModeUI;

        [Tooltip("放置装置时启用的射线发射器。")]
        public PhysicsRaycaster placingGearRaycaster;

        [Tooltip("正在摆放的装置所具有的材质。")]
        public Material placingGearMaterial;

        [Header("Play Mode")]
        [Tooltip("试玩模式下的 UI。")]
        public Transform playModeUI;

        public UnityEvent onMapLoaded;
        public ModeChangedEvent onModeChanged;
        public SelectedGearChangedEvent onSelectedGearChanged;
        public ActiveGizmoChangedEvent onActiveGizmoChanged;

        /// <summary>
        /// Orthographic size used in side view; top view applies 1.414 times this value.
        /// </summary>
        private float _cameraDistance;
        private ViewAngle _viewAngle;

        private LevelCreatorMode _mode;
        private Transform _gizmos;
        private GameObject _selectedGear;
        private BaseGizmo _activeGizmo;
        /// <summary>
        /// Event mask of the main camera's PhysicsRaycaster, saved when Play starts and restored by
        /// ClearPlayMode.
        /// </summary>
        private int _originalMask;
        private Coroutine _restartGameCoroutine;

        /// <summary>
        /// Id of the gear being placed while in Place mode, and -1 at any other time.
        /// </summary>
        public int placingGearId { get; private set; } = -1;

        public LevelCreatorMode mode
        {
            get => _mode;
            protected set
            {
                _mode = value;

                // Raised on every assignment, even one that repeats the current mode, so the UI
                // switch and any registered cleanup handler run each time.
                onModeChanged.Invoke(_mode);
            }
        }

        public GameObject selectedGear
        {
            get => _selectedGear;
            set
            {
                // Assigning the gear that is already selected does nothing and raises no event.
                if((_selectedGear == value) || (_selectedGear == null && value == null))
                {
                    return;
                }

                // With a gizmo active, the old gear is released before the field changes and the
                // new gear is attached after it, so the gizmo only ever holds the current
                // selection.
                if (_activeGizmo != null)
                {
                    if (_selectedGear != null)
                    {
                        _activeGizmo.Deactivate();
                    }

                    _selectedGear = value;

                    if (_selectedGear != null)
                    {
                        _activeGizmo.Activate(_selectedGear);
                    }
                }
                else
                {
                    _selectedGear = value;
                }

                onSelectedGearChanged.Invoke(_selectedGear);
            }
        }

        public BaseGizmo activeGizmo
        {
            get => _activeGizmo;
            set
            {
                // With a gear selected, the old gizmo is deactivated and the new one is activated
                // on that gear. With no gear selected, only the field changes, and activation
                // waits until a gear is selected.
                if (_activeGizmo == value) return;
                if(_selectedGear != null)
                {
                    if (_activeGizmo != null)
                    {
                        _activeGizmo.Deactivate();
                    }

                    _activeGizmo = value;

                    if (_activeGizmo != null)
                    {
                        _activeGizmo.Activate(_selectedGear);
                    }
                }
                else
                {
                    _activeGizmo = value;
                }
                
                onActiveGizmoChanged.Invoke(_activeGizmo);
            }
        }

        public Transform currentUI { get; private set; }

        public float cameraDistance
        {
            get => _cameraDistance;
            set
            {
                _cameraDistance = value;

                // Applies to every camera in the scene. Side view uses the value as it is; top
                // view scales it, so a distance of 10 gives an orthographic size of 14.14.
                if (viewAngle == ViewAngle.Side)
                {
                    foreach (Camera cam in FindObjectsOfType<Camera>())
                    {
                        cam.orthographicSize = value;
                    }
                }
                else
                {
                    foreach (Camera cam in FindObjectsOfType<Camera>())
                    {
                        cam.orthographicSize = value * 1.414f;
                    }
                }
            }
        }

        public IReadOnlyList<Vector3> tipPath { get; set; }

        public ViewAngle viewAngle
        {
            get => _viewAngle;
            set
            {
                _viewAngle = value;
                
                // Side view puts each camera at (-20, 20, -20) looking at the origin. Top view
                // puts it at (0, 20, 0) looking straight down, then turns it 45° about its own y
                // axis, and applies the 1.414 size factor to match the cameraDistance setter.
                if (_viewAngle == ViewAngle.Side)
                {
                    foreach (Camera cam in FindObjectsOfType<Camera>())
                    {
                        cam.transform.position = new Vector3(-20, 20, -20);
                        cam.transform.LookAt(new Vector3(0, 0, 0));
                        cam.orthographicSize = cameraDistance;
                    }
                }
                else
                {
                    foreach (Camera cam in FindObjectsOfType<Camera>())
                    {
                        cam.transform.position = new Vector3(0, 20, 0);
                        cam.transform.LookAt(new Vector3(0, 0, 0));
                        cam.transform.Rotate(0, 45, 0);
                        cam.orthographicSize = cameraDistance * 1.414f;
                    }
                }
            }
        }

        private void Awake()
        {
            // Physics runs only while play-testing; StartPlay turns it on and ClearPlayMode turns
            // it off again.
            Physics.autoSimulation = false;
            instance = this;

            // Seeds the distance from the main camera without using the setter, so no camera is
            // changed here.
            _cameraDistance = Camera.main.orthographicSize;

            foreach(var obj in gizmos)
            {
                var gizmo = obj.gizmo;

                // Switching a toggle on selects its gizmo, and switching it off clears the active
                // gizmo.
                obj.toggle.onValueChanged.AddListener(toggled =>
                {
                    activeGizmo = toggled ? gizmo : null;
                });
            }

            // Shows a gizmo change made in code on its toggle. The toggle's own listener then
            // assigns the same gizmo again, which the setter ignores.
            onActiveGizmoChanged.AddListener(gizmo =>
            {
                if (gizmo == null) return;
                var gizmoConfig = gizmos.Find(config => config.gizmo == gizmo);
                var toggle = gizmoConfig.toggle;
                toggle.isOn = true;
            });

            // Runs after the toggle hook is registered, so the translate toggle is switched on as
            // well. The true argument lets GetComponentInChildren find gizmos on inactive objects.
            ActivateGizmo<TranslateGizmo>();

            // Registered before the first mode assignment so that the Edit UI is shown at startup.
            // The previous mode's UI root is hidden before the new one is shown.
            onModeChanged.AddListener(mode =>
            {
                currentUI?.gameObject.SetActive(false);
                currentUI = null;

                switch (mode)
                {
                    case LevelCreatorMode.Edit: currentUI = editModeUI; break;
                    case LevelCreatorMode.Place: currentUI = placeModeUI; break;
                    case LevelCreatorMode.Play: currentUI = playModeUI; break;
                }

                if (currentUI)
                {
                    currentUI.gameObject.SetActive(true);
                }
            });

            this.mode = LevelCreatorMode.Edit;
        }

        public void ActivateGizmo<TGizmo>() where TGizmo : BaseGizmo
        {
            activeGizmo = GetComponentInChildren<TGizmo>(true);
        }

        public void SetGizmoToggleEnabled<TGizmo>(bool enabled) where TGizmo : BaseGizmo
        {
            // Uses the first config whose gizmo is of the requested type.
            var gizmoConfig = gizmos.Find(config => config.gizmo is TGizmo);
            gizmoConfig.toggle.gameObject.SetActive(enabled);
        }

        public IEnumerator ShowMessageBox(string message, MessageBoxResult result)
        {
            return messageBox.Show(message, result);
        }

        public IEnumerator ShowTextBox(string message, TextBoxResult result)
        {
            return textBox.Show(message, result);
        }

        public void LoadMapFrom(string path)
        {
            var text = Resources.Load<TextAsset>(path).text;
            LoadMap(text);
        }

        public void LoadMap(string content)
        {
            // Each gear the loader creates gets a GearSelector with its data id; SaveMap writes
            // only children that have one.
            var map = MapLoader.instance.Load(content, (data, gear) =>
            {
                var selector = gear.AddComponent<GearSelector>();
                selector.gearId = data.id;
            });

            // Switching to Edit first runs any Play or Place cleanup against the old map root, and
            // clearing the selection deactivates the gizmo. Only then is the old root destroyed
            // and replaced.
            mode = LevelCreatorMode.Edit;
            selectedGear = null;

            Destroy(mapRoot.gameObject);
            mapRoot = map.root;

            cameraDistance = map.cameraDistance;
            tipPath = map.tipPath;

            onMapLoaded.Invoke();
        }

        /// <summary>
        /// Writes the camera distance, a copy of the tip path and, for each direct child of the map
        /// root that has a GearSelector, its id, world position and y rotation only. The JSON is
        /// put on the system clipboard.
        /// </summary>
        public void SaveMap()
        {
            var map = new MapData();
            map.cameraDis = cameraDistance;

            map.tipPath = tipPath == null ? null : new List<Vector3>(tipPath);

            map.gears = new List<GearData>();
            foreach (Transform t in mapRoot)
            {
                var selector = t.GetComponent<GearSelector>();
                if (selector == null) continue;

                map.gears.Add(new GearData
                {
                    id = selector.gearId,
                    pos = t.position,
                    rot = t.eulerAngles.y
                });
            }

            // The TextEditor is used only to reach the clipboard: focusing a single-line editor
            // selects all of its text, so Copy takes the whole JSON.
            var editor = new TextEditor();
            editor.text = JsonUtility.ToJson(map);
            editor.OnFocus();
            editor.Copy();
        }

        public void ClearMap()
        {
            mode = LevelCreatorMode.Edit;
            selectedGear = null;

            // DestroyImmediate detaches the child at once, so childCount drops on every pass; a
            // deferred Destroy would leave the count unchanged and the loop would not end.
            while (mapRoot.childCount != 0)
            {
                DestroyImmediate(mapRoot.GetChild(0).gameObject);
            }
        }

        public void ResetMode()
        {
            mode = LevelCreatorMode.Edit;
        }

#region 试玩
        public void StartPlay()
        {
            // The mode is set before ClearPlayMode is registered, so this assignment does not
            // trigger it; the next mode change does.
            mode = LevelCreatorMode.Play;
            selectedGear = null;

            onModeChanged.AddListener(ClearPlayMode);

            var raycaster = Camera.main.GetComponent<PhysicsRaycaster>();
            _originalMask = raycaster.eventMask;
            // During play the main camera's physics raycaster reports hits only on the UI layer.
            raycaster.eventMask = LayerMask.GetMask("UI");

            var controller = GameController.instance;
            controller.StartGame(mapRoot, true);
            controller.ElevateMap();
            controller.onGameEnd.AddListener(OnGameEnd);

            // The editor's own map root stays hidden while the controller's game runs, and
            // ClearPlayMode shows it again.
            mapRoot.gameObject.SetActive(false);

            Physics.autoSimulation = true;
        }

        public void StopPlay()
        {
            ResetMode();
        }

        private void ClearPlayMode(LevelCreatorMode mode)
        {
            // Removes itself, so it runs once per StartPlay. It then reverses the play setup: it
            // stops any pending restart, restores the raycaster mask, detaches from game end,
            // aborts and destroys the controller's map, and stops physics.
            onModeChanged.RemoveListener(ClearPlayMode);
            if (_restartGameCoroutine != null)
                StopCoroutine(_restartGameCoroutine);

            var raycaster = Camera.main.GetComponent<PhysicsRaycaster>();
            raycaster.eventMask = _originalMask;

            var controller = GameController.instance;
            controller.interactable = true;
            controller.onGameEnd.RemoveListener(OnGameEnd);
            controller.AbortGame();
            controller.DestroyMap();
            Physics.autoSimulation = false;

            mapRoot.gameObject.SetActive(true);
        }

        private void OnGameEnd(GameResult result)
        {
            // Game ends that arrive outside Play mode, or while the controller reports it is
            // quitting, do not restart.
            if(mode != LevelCreatorMode.Play
                || GameController.instance.quitting) return;

            _restartGameCoroutine = StartCoroutine(DoRestartGame(result.success));
        }

        /// <summary>
        /// After a win it waits one second, sinks the map and starts again once sinking completes.
        /// After a loss it destroys the map and restarts at once.
        /// </summary>
        private IEnumerator DoRestartGame(bool succeeded)
        {
            if (succeeded)
            {
                yield return new WaitForSeconds(1f);
            }

            var controller = GameController.instance;
            if (succeeded)
            {
                controller.SinkAndDestroyMap(() => 
                {
                    controller.StartGame(mapRoot, true);
                });
            }
            else
            {
                controller.DestroyMap();
                controller.StartGame(mapRoot, true);
            }
        }
#endregion

#region 放置装置
        /// <summary>
        /// 进入装置放置模式。
        /// </summary>
        /// <param name="gearId">装置 ID。</param>
        public void StartPlacement(int gearId)
        {
            StartPlacement(gearId, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// 进入装置放置模式。
        /// </summary>
        /// <param name="gearId">装置 ID。</param>
        /// <param name="position">装置位置。</param>
        /// <param name="rotation">装置旋转。</param>
        public void StartPlacement(int gearId, Vector3 position, Quaternion rotation)
        {
            // The mode is set before ClearPlaceMode is registered, so the cleanup fires on the
            // next mode change and not on this one.
            mode = LevelCreatorMode.Place;

            onModeChanged.AddListener(ClearPlaceMode);

            // The real gear is created under mapRoot, and a copy of it becomes the proxy the user
            // drags.
            var gear = GearFactory.instance.Create(gearId);
            gear.transform.SetParent(mapRoot, false);
            gear.transform.SetPositionAndRotation(position, rotation);

            var proxy = Instantiate(gear);

            // The proxy's renderers get the placing material, and the main texture of the gear's
            // original materials is copied onto the renderer's own material instance.
            var meshRenderers = proxy.GetComponentsInChildren<MeshRenderer>();
            foreach(var mr in meshRenderers)
            {
                foreach(var material in mr.sharedMaterials)
                {
                    mr.sharedMaterial = placingGearMaterial;

                    if (material.HasProperty("_MainTex"))
                    {
                        var texture = material.GetTexture("_MainTex");
                        mr.material.SetTexture("_MainTex", texture);
                    }
                }
            }

            // The proxy goes onto the Forefront layer, and the main camera's physics raycaster is
            // swapped for placingGearRaycaster; ClearPlaceMode reverses both.
            SetLayerRecursively(proxy, LayerMask.NameToLayer("Forefront"));
            Camera.main.GetComponent<PhysicsRaycaster>().enabled = false;
            placingGearRaycaster.enabled = true;
            
            // The real gear is hidden and carried under the proxy by this name, so that
            // ConfirmPlacement can find it.
            gear.name = "OriginalGear";
            gear.SetActive(false);
            gear.transform.parent = proxy.transform;

            placingGearId = gearId;
            // Selecting the proxy and then switching to the translate gizmo lets the user drag it.
            // The delete toggle is hidden while placing.
            selectedGear = proxy;

            ActivateGizmo<TranslateGizmo>();
            SetGizmoToggleEnabled<DeleteGizmo>(false);
        }

        public void ConfirmPlacement()
        {
            CheckMode(LevelCreatorMode.Place);

            // The hidden gear takes the proxy's name and is shown again. Setting parent keeps its
            // world position, so it lands where the proxy was dragged, and the GearSelector makes
            // SaveMap include it.
            var gear = selectedGear.transform.Find("OriginalGear").gameObject;
            gear.name = selectedGear.name;
            gear.SetActive(true);
            gear.transform.parent = mapRoot;
            gear.AddComponent<GearSelector>().gearId = placingGearId;

            // The selection is cleared before ResetMode, so ClearPlaceMode finds no proxy to
            // destroy a second time.
            Destroy(selectedGear);
            selectedGear = null;

            ResetMode();
        }

        public void CancelPlacement()
        {
            // CheckMode throws outside Place mode. On cancel, ClearPlaceMode destroys the proxy,
            // and the hidden real gear goes with it because it is the proxy's child.
            CheckMode(LevelCreatorMode.Place);
            ResetMode();
        }

        private void ClearPlaceMode(LevelCreatorMode mode)
        {
            onModeChanged.RemoveListener(ClearPlaceMode);

            // The selection is cleared first so the gizmo is deactivated while the proxy still
            // exists.
            if(selectedGear != null)
            {
                var proxy = selectedGear;
                selectedGear = null;
                DestroyImmediate(proxy);
            }

            placingGearId = -1;

            Camera.main.GetComponent<PhysicsRaycaster>().enabled = true;
            placingGearRaycaster.enabled = false;
            
            SetGizmoToggleEnabled<DeleteGizmo>(true);
        }
#endregion
        /// <summary>
        /// Walks the whole child hierarchy depth-first, so every descendant gets the layer.
        /// </summary>
        private void SetLayerRecursively(GameObject gobj, int layer)
        {
            gobj.layer = layer;

            foreach(Transform t in gobj.transform)
            {
                SetLayerRecursively(t.gameObject, layer);
            }
        }

        private void CheckMode(LevelCreatorMode mode)
        {
            // Throws when the current mode differs from the required one.
            if (this.mode != mode) throw new Exception($"You are not in {mode} mode.");
        }

        [Serializable]
        public class GizmoConfig
        {
            public BaseGizmo gizmo;

            public Toggle toggle;
        }
        
        [Serializable]
        public class ModeChangedEvent : UnityEvent<LevelCreatorMode>
        {
        }

        [Serializable]
        public class SelectedGearChangedEvent : UnityEvent<GameObject>
        {
        }

        [Serializable]
        public class ActiveGizmoChangedEvent : UnityEvent<BaseGizmo>
        {
        }
    }
}
