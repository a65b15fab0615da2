/*
 * Runs one play session on a map. StartGame hooks the map's destinations, crystals and
 * credit-rewarding gears to counters and events, sets playing and eases the cameras to the map's
 * distance. While playing, LateUpdate polls the tracked rigidbodies every 30 frames and stops the
 * game as a failure once all of them rest, while reaching the last destination stops it as a
 * success. StopGame may save a better score and unlock the next level through LevelManager, and
 * ClearGame resets the counters before onGameEnd fires. SmoothSwitchGame chains the old map's sink
 * animation, its destruction, the new start and the rise animation; these steps share the
 * coroutine fields and the rigidbody cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldatix.PlayTheBall.Gears;
using Daldatix.PlayTheBall.Infrastructures;
using Daldatix.PlayTheBall.Localization;
using Daldatix.PlayTheBall.Player;
using Daldatix.PlayTheBall.Skins;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Widgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Daldatix.PlayTheBall
{
    public class GameController : MonoBehaviour
    {
        private static GameController _instance;
        /// <summary>
        /// Finds the GameController in the scene on first access and caches it. A destroyed
        /// instance compares equal to null under Unity's overloaded operator, so the next access
        /// searches again. The getter returns null if the scene has none.
        /// </summary>
        public static GameController instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<GameController>();
                return _instance;
            }
        }

        [Tooltip("标准球体的预制体。")]
        public GameObject spherePrefab;

        [Tooltip("获得新积分时显示提示的预制体。")]
        public GameObject creditHintPrefab;

        [Tooltip("装置提示文本的预制体。")]
        public GameObject gearHintPrefab;

        public UnityEvent onGameStart;
        public GameEndEvent onGameEnd;
        public DestinationReachedEvent onDestinationReached;
        public CrystalPickedUpEvent onCrystalPickedUp;
        public CreditRewardedEvent onCreditRewarded;

        [Tooltip("改变摄像机距离时使用的平滑系数。")]
        public float cameraDistanceSmoothFactor = 10;

        [Header("Tip Path")]
        [Tooltip("播放提示路径时移动球体使用的平滑系数。")]
        public float tipPathPlaySmoothFactor = 10;

        /// <summary>
        /// Starts false, so the first assignment of true enables the raycaster.
        /// </summary>
        private bool _interactable;
        private Coroutine _changeCameraDisCoroutine;
        private Coroutine _animateMapCoroutine;
        /// <summary>
        /// The coroutine that feeds gears to AnimateMap as the ring spreads. StopMapAnimation stops
        /// it together with the map animation.
        /// </summary>
        private Coroutine _recursiveAnnularCoroutine;
        /// <summary>
        /// Pool of credit hints. Each hint hands itself back to the pool when its disappear event
        /// fires.
        /// </summary>
        private GameObjectPool _creditHintPool;
        /// <summary>
        /// Rigidbodies whose rest decides a failed game. Destroyed entries are pruned during each
        /// check.
        /// </summary>
        private List<Rigidbody> _importantRigidbodies = new List<Rigidbody>();
        /// <summary>
        /// Destinations not yet reached. When the set empties during play, the game stops as a
        /// success.
        /// </summary>
        private HashSet<Destination> _remainingDestinations = new HashSet<Destination>();
        /// <summary>
        /// Holds only the rigidbodies that AnimateMap switched to kinematic. Only these are made
        /// dynamic again at the end, so rigidbodies that were already kinematic stay that way.
        /// </summary>
        private List<Rigidbody> _rigidbodyCache = new List<Rigidbody>();

        public bool playing { get; private set; }
        public bool interactable
        {
            get { return _interactable; }
            // Returns early when the value is unchanged. Toggling the main camera's
            // PhysicsRaycaster blocks or restores pointer events on 3D objects, for example while
            // the map animates. Camera.main must exist and carry a PhysicsRaycaster.
            set
            {
                if (_interactable == value)
                    return;
                _interactable = value;

                PhysicsRaycaster raycaster = Camera.main.GetComponent<PhysicsRaycaster>();
                raycaster.enabled = _interactable;
            }
        }
        public string levelName { get; private set; }
        public string friendlyLevelName { get; private set; }
        public Map map { get; private set; }
        public GameObject birthPointSphere => map?.birthPoint.sphere;
        public IReadOnlyList<Rigidbody> importantRigidbodies => _importantRigidbodies;
        public IReadOnlyCollection<Destination> remainingDestinations => _remainingDestinations;
        public uint pickedCrystals { get; private set; }
        public uint credits { get; private set; }
        /// <summary>
        /// The easing coroutine clears the field itself when it reaches its target.
        /// </summary>
        public bool changingCameraDistance => _changeCameraDisCoroutine != null;

        public bool quitting { get; private set; }

        /// <summary>
        /// The check runs on frames 0, 30, 60 and so on, which is about twice a second at 60 fps.
        /// </summary>
        private const int kCheckImportantRigidbodyInterval = 30;
        private void Awake()
        {
            QualitySettings.SetQualityLevel(2);

            Application.quitting += Application_quitting;

            // The first callback makes a hint release itself back to this pool when its disappear
            // event fires. The second removes the hint's appear and disappear listeners.
            _creditHintPool = new GameObjectPool(
                creditHintPrefab,
                gobj => 
                {
                    CreditHint hint = gobj.GetComponent<CreditHint>();
                    hint.onDisappeared.AddListener(() =>
                    {
                        _creditHintPool.Release(hint.gameObject);
                    });
                },
                gobj =>
                {
                    CreditHint creditHint = gobj.GetComponent<CreditHint>();
                    creditHint.onAppeared.RemoveAllListeners();
                    creditHint.onDisappeared.RemoveAllListeners();
                });
            _creditHintPool.Preallocate(10);
        }

        /// <summary>
        /// Growth of the ring's radius in units per second. At 60 fps the ring widens by about 0.83
        /// units per frame.
        /// </summary>
        private const float kGearAnimationSpreadSpeed = 50f;

        /// <summary>
        /// The map must contain a TGear. The hint is placed over the first one found.
        /// </summary>
        private void CreateGearHint<TGear>(string key) where TGear : Component
        {
            TGear gear = map.root.GetComponentInChildren<TGear>();
            CreateGearHint(gear, key);
        }

        private void CreateGearHint(Component gear, string key)
        {
            var hint = Instantiate(gearHintPrefab).GetComponent<GearHint>();
            // After Instantiate the hint has no parent, so its local position equals the prefab's
            // position and serves as an offset. A prefab at (0, 2, 0) over a gear at (3, 0, 1)
            // ends at (3, 2, 1).
            hint.transform.position = hint.transform.localPosition + gear.transform.position;
            hint.ShowLocalized(key);
        }

        private void Application_quitting()
        {
            quitting = true;
        }

        private void OnDestroy()
        {
            Application.quitting -= Application_quitting;
        }

        private void LateUpdate()
        {
            if (!playing)
                return;

            if (Time.frameCount % kCheckImportantRigidbodyInterval == 0)
                CheckImportantRigidbodies();
        }

        /// <summary>
        /// Stops the game as a failure only when every live tracked rigidbody is non-kinematic and
        /// asleep. The first kinematic or awake one returns without stopping. Destroyed entries are
        /// removed in place, so i advances only when an entry stays. An empty list also reaches
        /// StopGame.
        /// </summary>
        private void CheckImportantRigidbodies()
        {
            for (int i = 0; i < _importantRigidbodies.Count;)
            {
                Rigidbody rigid = _importantRigidbodies[i];
                if (!rigid)
                {
                    _importantRigidbodies.RemoveAt(i);
                    continue;
                }
                if (rigid.isKinematic || !rigid.IsSleeping())
                    return;
                ++i;
            }
            StopGame(false);
        }

        public void AddImportantRigidbody(Rigidbody rigid)
        {
            _importantRigidbodies.Add(rigid);
        }

        public void RemoveImportantRigidbody(Rigidbody rigid)
        {
            _importantRigidbodies.Remove(rigid);
        }

        /// <summary>
        /// Builds a sphere at the origin with the current skin as a child named Skin. By default
        /// its rigidbody is tracked, so a failure cannot be declared until it rests.
        /// </summary>
        public GameObject CreateSphere(bool rigidbodyImportant = true)
        {
            var sphere = Instantiate(spherePrefab, Vector3.zero, Quaternion.identity);
            var skin = Instantiate(PlayerManager.instance.currentSkinPrefab, sphere.transform);
            skin.name = "Skin";
            if (rigidbodyImportant)
                AddImportantRigidbody(sphere.GetComponent<Rigidbody>());
            return sphere;
        }

        /// <summary>
        /// Destroys every Sphere in the scene, including spheres that are not tracked as important.
        /// </summary>
        public void ClearSpheres()
        {
            foreach (var sphere in GameObject.FindObjectsOfType<Sphere>())
            {
                sphere.DestroySelf();
                // The object should be deactivated instantly because FindObjectsOfType might
                // continue returning the object for 2 frames.
                sphere.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the level by name between the sink and rise animations. onFinished runs after the
        /// new map has risen.
        /// </summary>
        public void SmoothSwitchGame(string newLevel, Action onFinished = null)
        {
            RawSwitchGame(() => StartGame(newLevel), onFinished);
        }

        public void SmoothSwitchGame(Transform mapRoot, bool instantiate = true, Action onFinished = null)
        {
            RawSwitchGame(() => StartGame(mapRoot, instantiate), onFinished);
        }

        public void SmoothSwitchGame(Map map, Action onFinished = null)
        {
            RawSwitchGame(() => StartGame(map), onFinished);
        }

        /// <summary>
        /// When a map exists, a running game is aborted first, so listeners see an aborted result.
        /// The old map then sinks and is destroyed before doStart runs. With no map, start and rise
        /// happen at once. doStart must set map, because ElevateMap reads it.
        /// </summary>
        private void RawSwitchGame(Action doStart, Action onFinished = null)
        {
            if (this.map != null)
            {
                if (playing)
                    AbortGame();
                SinkAndDestroyMap(() =>
                {
                    doStart();
                    ElevateMap(onFinished);
                });
            }
            else
            {
                doStart();
                ElevateMap(onFinished);
            }
        }

        /// <summary>
        /// levelName is what lets StopGame save progress. If the text for the key level is "Level"
        /// and newLevel is "3", the friendly name becomes "Level 3".
        /// </summary>
        public void StartGame(string newLevel)
        {
            var map = LevelManager.instance.Create(newLevel);
            levelName = newLevel;
            friendlyLevelName = LanguageManager.instance.GetText("level") + " " + newLevel;
            StartGame(map);
        }

        /// <summary>
        /// Leaves levelName untouched. After DestroyMap it is null, so StopGame then records
        /// nothing.
        /// </summary>
        public void StartGame(Transform mapRoot, bool instantiate = true)
        {
            var map = MapLoader.instance.Create(mapRoot, instantiate);
            StartGame(map);
        }

        /// <summary>
        /// Each destination removes itself from the remaining set when a sphere arrives. If the set
        /// becomes empty, the game stops as a success.
        /// </summary>
        public void StartGame(Map map)
        {
            this.map = map;
            this.map.root.gameObject.SetActive(true);
            foreach (Destination destination in map.destinations)
            {
                destination.onSphereArrived.AddListener(sphere =>
                {
                    _remainingDestinations.Remove(destination);
                    onDestinationReached.Invoke(destination);
                    if (_remainingDestinations.Count == 0)
                        StopGame(true);
                });
                _remainingDestinations.Add(destination);
            }
            foreach (Crystal crystal in map.crystals)
            {
                crystal.onPickedUp.AddListener(() => {
                    ++pickedCrystals;
                });
            }
            // Top-level children of the root that are not gears count as groups, and their direct
            // children are checked for credit rewards instead. Deeper levels are not checked.
            Action<Transform> tryGetCreditRewardingGear = gear =>
            {
                var rewarding = gear.GetComponent<ICreditRewardingGear>();
                if (rewarding != null)
                    rewarding.onCreditRewarded.AddListener(OnCreditRewarded);
            };
            foreach (Transform gear in map.root)
            {
                // The gear-loaded callbacks reach the whole active subtree, and a failing callback
                // is only logged.
                HandleInterfaceRecursively<IGearLoadedListener>(gear, l => l.OnGearLoaded());
                if (gear.GetComponent<IGear>() == null)
                {
                    foreach (Transform child in gear)
                    {
                        tryGetCreditRewardingGear(child);
                    }
                }
                else
                    tryGetCreditRewardingGear(gear);
            }
            // Stops any running easing first, so two coroutines never write the camera sizes at
            // once.
            if (_changeCameraDisCoroutine != null)
                StopCoroutine(_changeCameraDisCoroutine);
            _changeCameraDisCoroutine = StartCoroutine(ChangeCameraDistance(this.map.cameraDistance));
            playing = true;
            onGameStart.Invoke();
        }

        /// <summary>
        /// Replays the loaded map without subscribing again and without touching the camera. It
        /// only refills the destination set. It throws when no map is loaded.
        /// </summary>
        public void StartGame()
        {
            if (map == null)
                throw new Exception("No map has been loaded.");
            foreach (Destination destination in map.destinations)
                _remainingDestinations.Add(destination);
            playing = true;
            onGameStart.Invoke();
        }

        /// <summary>
        /// Adds to the session total, raises onCreditRewarded and shows a pooled hint half a unit
        /// above the reward point. For example, a reward at (2, 1, 0) shows its hint at (2, 1.5,
        /// 0).
        /// </summary>
        private void OnCreditRewarded(CreditRewardedEventArgs e)
        {
            credits += e.credits;
            onCreditRewarded?.Invoke(e.credits);
            var creditHint = _creditHintPool.Allocate<CreditHint>();
            e.position.y += 0.5f;
            creditHint.transform.position = e.position;
            creditHint.Show(e.credits);
        }

        /// <summary>
        /// Each frame moves both orthographic sizes by the fraction cameraDistanceSmoothFactor
        /// times deltaTime of the remaining gap. With factor 10 at 60 fps, a size of 10 heading to
        /// 5 becomes about 9.17 after one frame. At least two cameras are needed: the first counts
        /// as main and the second as forefront. The loop always runs one frame and ends when
        /// Mathf.Approximately sees the target.
        /// </summary>
        private IEnumerator ChangeCameraDistance(float target)
        {
            Camera mainCamera = Camera.allCameras[0];
            Camera forefrontCamera = Camera.allCameras[1];
            
            do
            {
                float distance = Mathf.Lerp(
                    mainCamera.orthographicSize,
                    target,
                    cameraDistanceSmoothFactor * Time.deltaTime);
                mainCamera.orthographicSize = distance;
                forefrontCamera.orthographicSize = distance;
                yield return null;
            } while (!Mathf.Approximately(mainCamera.orthographicSize, target));
            _changeCameraDisCoroutine = null;
        }

        /// <summary>
        /// With no map or no tip path, it logs an error and returns without calling onFinished.
        /// </summary>
        public void PlayTipPath(Action onFinished = null)
        {
            if (map == null || map.tipPath == null)
            {
                Debug.LogError("No tip path.");
                return;
            }
            StartCoroutine(DoPlayTipPath(onFinished));
        }

        /// <summary>
        /// Hides the birth point sphere's skin and moves a temporary copy of the current skin from
        /// half a unit above the birth point through the tip path points in order. It then removes
        /// the copy and shows the original skin before calling onFinished.
        /// </summary>
        private IEnumerator DoPlayTipPath(Action onFinished)
        {
            var birthPointSphereSkin = birthPointSphere.GetComponentInChildren<BaseSkinView>();
            // Hide before instantiation because the skins may have different heights
            birthPointSphereSkin.Hide();

            var skin = Instantiate(PlayerManager.instance.currentSkinPrefab).transform;
            skin.position = map.birthPoint.transform.position + new Vector3(0f, 0.5f, 0f);

            foreach (var point in map.tipPath)
            {
                // Each frame closes the fraction tipPathPlaySmoothFactor times deltaTime of the
                // gap, about 1/6 at factor 10 and 60 fps. A point counts as reached within 0.01
                // units.
                while (Vector3.Distance(skin.position, point) > 0.01f)
                {
                    skin.position = Vector3.Lerp(skin.position, point, tipPathPlaySmoothFactor * Time.deltaTime);
                    yield return null;
                }
            }
            skin.GetComponent<BaseSkinView>().HideAndDestroy();
            birthPointSphereSkin.Show();

            onFinished?.Invoke();
        }

        /// <summary>
        /// Puts each top-level gear in its start pose, with flat gears scaled to zero and other
        /// gears lowered by 5 units, then animates them. Flat gears end at scale 1, and other gears
        /// end at local y 0 wherever they began.
        /// </summary>
        public void ElevateMap(Action onFinished = null)
        {
            if (_animateMapCoroutine != null)
                StopMapAnimation();
            foreach (Transform gear in map.root)
            {
                if (gear.GetComponent<IFlatGear>() != null)
                    gear.localScale = new Vector3(0, 0, 0);
                else
                    gear.localPosition += new Vector3(0, -5, 0);
            }
            // An animation speed of 1 means rise and grow, while SinkAndDestroyMap passes -1.
            _animateMapCoroutine = StartCoroutine(AnimateMap(kGearAnimationSpreadSpeed, 1, () =>
            {
                onFinished?.Invoke();
            }));
        }

        /// <summary>
        /// Without a levelName, the result carries only the session counts: it is never a new
        /// record and has no next level.
        /// </summary>
        public void StopGame(bool success)
        {
            if (levelName == null)
            {
                ClearGame();
                onGameEnd.Invoke(new GameResult{
                    success = success,
                    stars = pickedCrystals,
                    credits = credits,
                    isNewRecord = false,
                    nextLevel = null
                });
                return;
            }

            var manager = LevelManager.instance;
            LevelInfo last = manager.GetInfo(levelName);
            string nextLevel = null;
            bool isNewRecord = false;
            if (success)
            {
                // Either stars or credits beating the saved values counts as a new record. With 2
                // stars and 10 credits saved, a run with 1 star and 15 credits is saved and
                // flagged.
                if (pickedCrystals > last.stars || credits > last.credits)
                {
                    manager.UpdatePerformance(levelName, pickedCrystals, credits);
                    isNewRecord = true;
                }

                // Only a win on the furthest unlocked level tries to unlock the next one, and if
                // that fails nextLevel stays null. Earlier levels simply ask for their successor.
                if (manager.lastUnlockedLevel == levelName)
                {
                    if (manager.TryUnlockNextLevel())
                        nextLevel = manager.GetNextLevel(levelName);
                }
                else
                    nextLevel = manager.GetNextLevel(levelName);
            }

            // Built before ClearGame because ClearGame zeroes pickedCrystals and credits. A failed
            // run keeps nextLevel null and isNewRecord false.
            GameResult gameResult = new GameResult
            {
                success = success,
                stars = pickedCrystals,
                credits = credits,
                isNewRecord = isNewRecord,
                nextLevel = nextLevel,
            };
            ClearGame();
            onGameEnd.Invoke(gameResult);
        }

        /// <summary>
        /// Ends without scoring. The result only has aborted set.
        /// </summary>
        public void AbortGame()
        {
            ClearGame();
            onGameEnd.Invoke(new GameResult { aborted = true });
        }

        /// <summary>
        /// Resets the session but keeps the map, levelName and camera.
        /// </summary>
        private void ClearGame()
        {
            ClearSpheres();
            _importantRigidbodies.Clear();
            _remainingDestinations.Clear();
            pickedCrystals = 0;
            credits = 0;
            playing = false;
        }

        /// <summary>
        /// Requires a loaded map. Clearing levelName here means a later start from a transform
        /// records no progress.
        /// </summary>
        public void DestroyMap()
        {
            if (_animateMapCoroutine != null)
                StopMapAnimation();
            map.root.gameObject.SetActive(false);
            DestroyImmediate(map.root.gameObject);
            levelName = null;
            map = null;
        }

        /// <summary>
        /// With no gears under the root, the map is destroyed at once.
        /// </summary>
        public void SinkAndDestroyMap(Action onFinished = null)
        {
            if (_animateMapCoroutine != null)
                StopMapAnimation();
            if (map.root.childCount == 0)
            {
                DestroyMap();
                return;
            }
            _animateMapCoroutine = StartCoroutine(AnimateMap(kGearAnimationSpreadSpeed, -1, () =>
            {
                DestroyMap();
                onFinished?.Invoke();
            }));
        }

        /// <summary>
        /// The spreading coroutine is stopped as well, because it runs separately and would keep
        /// adding gears to the stopped animation's lists.
        /// </summary>
        private void StopMapAnimation()
        {
            StopCoroutine(_recursiveAnnularCoroutine);
            StopCoroutine(_animateMapCoroutine);
            _recursiveAnnularCoroutine = null;
            _animateMapCoroutine = null;
        }

        /// <summary>
        /// Freezes the map's dynamic rigidbodies and blocks pointer input. A ring spreading from
        /// the birth point then hands each top-level gear to the scale list or the translate list.
        /// The loop ends once as many gears have finished as the root has children. A positive
        /// animationSpeed grows and raises, a negative one shrinks and sinks. At the end, only the
        /// frozen rigidbodies are released, input is restored, and onFinished runs.
        /// </summary>
        private IEnumerator AnimateMap(float spreadSpeed, float animationSpeed, Action onFinished)
        {
            _rigidbodyCache.Clear();
            HandleComponentRecursively<Rigidbody>(map.root, rigid =>
            {
                if (!rigid.isKinematic)
                {
                    rigid.isKinematic = true;
                    _rigidbodyCache.Add(rigid);
                }
            });

            interactable = false;
            List<Transform> animatingFlatGears = new List<Transform>();
            List<Transform> animatingNonFlatGears = new List<Transform>();
            int finishedGearCount = 0;

            _recursiveAnnularCoroutine = StartCoroutine(RecursiveAnnular(
                map.root.OfType<Transform>(),
                map.birthPoint != null ? map.birthPoint.transform.position : Vector3.zero,
                spreadSpeed,
                gear =>
                {
                    if (gear.GetComponent<IFlatGear>() != null)
                        animatingFlatGears.Add(gear);
                    else
                        animatingNonFlatGears.Add(gear);
                }));

            while (finishedGearCount < map.root.childCount)
            {
                {
                    // Finished gears are removed in place and i advances only when a gear stays,
                    // so the element that slides into slot i is not skipped. The second list uses
                    // the same scheme.
                    for (int i = 0; i < animatingFlatGears.Count;)
                    {
                        Transform gear = animatingFlatGears[i];
                        if (ScaleGear(gear, animationSpeed))
                        {
                            animatingFlatGears.RemoveAt(i);
                            ++finishedGearCount;
                        }
                        else
                            ++i;
                    }
                }
                {
                    for (int i = 0; i < animatingNonFlatGears.Count;)
                    {
                        Transform gear = animatingNonFlatGears[i];
                        if (TranslateGear(gear, animationSpeed))
                        {
                            animatingNonFlatGears.RemoveAt(i);
                            ++finishedGearCount;
                        }
                        else
                            ++i;
                    }
                }
                yield return null;
            }

            foreach (var rigid in _rigidbodyCache)
            {
                rigid.isKinematic = false;
            }
            interactable = true;
            onFinished?.Invoke();
        }

        /// <summary>
        /// The step is large far from the goal and small near it. When rising, the factor is 1 - (5
        /// + y) / 5, which is 1 at y -5 and 0.2 at y -1. When sinking, the factor is -y / 5, which
        /// is 0 at y 0. A floor of 0.01 keeps the gear moving. At speed 1 and 60 fps the step is
        /// the factor itself, so a rise starts with 1 unit and a sink starts with 0.01.
        /// </summary>
        private bool TranslateGear(Transform gear, float animationSpeed)
        {
            Vector3 lp = gear.localPosition;
            float factor;
            if (animationSpeed > 0)
            {
                float distance = 5 + lp.y;
                factor = Mathf.Max(0.01f, 1 - distance / 5);
            }
            else
            {
                float distance = -lp.y;
                factor = Mathf.Max(0.01f, distance / 5);
            }

            lp.y += factor * animationSpeed * 60 * Time.deltaTime;

            if (animationSpeed > 0)
            {
                // Clamping to the end value lets the exact equality test succeed: a rise ends at 0
                // and a sink ends at -5.
                lp.y = Mathf.Min(0, lp.y);
                gear.localPosition = lp;
                return lp.y == 0;
            }
            else
            {
                lp.y = Mathf.Max(-5, lp.y);
                gear.localPosition = lp;
                return lp.y == -5;
            }
        }

        /// <summary>
        /// The x scale stands for all three axes. Growing uses the factor 1 - scale and shrinking
        /// uses scale, each floored at 0.01. At speed 1 and 60 fps, a gear at scale 0 grows by
        /// about 0.167 in the first frame. Clamp01 makes the end tests hit exactly 1 or 0.
        /// </summary>
        private bool ScaleGear(Transform gear, float animationSpeed)
        {
            float scale = gear.localScale.x;
            float factor = animationSpeed > 0 ? Mathf.Max(0.01f, 1 - scale) : Mathf.Max(0.01f, scale);
            scale += factor * animationSpeed * 10f * Time.deltaTime;
            scale = Mathf.Clamp01(scale);
            gear.localScale = new Vector3(scale, scale, scale);

            return animationSpeed > 0 ? scale == 1 : scale == 0;
        }

        /// <summary>
        /// Calls handler for each transform once a circle around center, growing by spreadSpeed
        /// times deltaTime per frame, has passed the transform's distance. At spreadSpeed 50 and 60
        /// fps, an item 9 units away is handled on frame 11. Sorting farthest first puts the
        /// nearest items at the end, so they are taken from the back. Destroyed transforms are
        /// dropped without calling handler.
        /// </summary>
        private IEnumerator RecursiveAnnular(IEnumerable<Transform> transforms, Vector3 center, float spreadSpeed, Action<Transform> handler)
        {
            var items = transforms
                .Select(t => Tuple.Create(t, Vector3.Distance(t.position, center)))
                .ToList();
            items.Sort((i1, i2) => i2.Item2.CompareTo(i1.Item2));

            float currDis = 0;
            while (items.Count != 0)
            {
                currDis += spreadSpeed * Time.deltaTime;
                for (int i = items.Count - 1; i >= 0 && items[i].Item2 < currDis; i--)
                {
                    Transform transform = items[i].Item1;
                    if (transform)
                        handler(transform);
                    items.RemoveAt(i);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Visits root and its descendants depth first. An inactive object is skipped together with
        /// its whole subtree. Exceptions from handler are logged, so one failing component does not
        /// stop the rest.
        /// </summary>
        private void HandleInterfaceRecursively<TInterface>(Transform root, Action<TInterface> handler)
        {
            if (!root.gameObject.activeSelf)
                return;
            var obj = root.GetComponent<TInterface>();
            if (obj != null)
            {
                try
                {
                    handler(obj);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (Transform child in root)
            {
                HandleInterfaceRecursively(child, handler);
            }
        }

        /// <summary>
        /// Unlike the interface walk, this one visits inactive objects and lets exceptions from
        /// handler propagate.
        /// </summary>
        private void HandleComponentRecursively<TComponent>(Transform root, Action<TComponent> handler) where TComponent : Component
        {
            var comp = root.GetComponent<TComponent>();
            if (comp)
                handler(comp);
            foreach (Transform child in root)
            {
                HandleComponentRecursively<TComponent>(child, handler);
            }
        }

        /// <summary>
        /// The event that takes a sphere object.
        /// </summary>
        [Serializable]
        public class SphereEvent : UnityEvent<GameObject>
        {
        }

        /// <summary>
        /// The event that takes the a <see cref="GameResult"/>.
        /// </summary>
        [Serializable]
        public class GameEndEvent : UnityEvent<GameResult>
        {
        }

        /// <summary>
        /// The event that takes a <see cref="Destination"/>.
        /// </summary>
        [Serializable]
        public class DestinationReachedEvent : UnityEvent<Destination>
        {
        }

        /// <summary>
        /// The event that takes a <see cref="Crystal"/>.
        /// </summary>
        [Serializable]
        public class CrystalPickedUpEvent : UnityEvent<Crystal>
        {
        }

        /// <summary>
        /// The event that takes the number of rewarded credits.
        /// </summary>
        [Serializable]
        public class CreditRewardedEvent : UnityEvent<uint>
        {
        }
    }
}
