/*
 * Builds the game's scene in code and returns its roots: two top-down cameras, an EventSystem, a
 * ground collider, the controllers with prefab fields loaded from Resources, the UI views and the
 * launch controller. Create keeps each new object inactive while its setup runs, so the fields are
 * filled before Unity runs the component's Awake. The LaunchController prefab is instantiated
 * last, after every other root exists, and LevelCreatorScene reuses the same helpers.
 */
using System;
using System.Reflection;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Advertisement;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Purchase;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Example
{
    // The roots of the game's scene, as a Unity scene would hold them.
    public class GameScene
    {
        public GameObject ground;
        public GameController gameController;
        public EffectManager effectManager;
        public AdvertisementController advertisementController;
        public PurchaseController purchaseController;
        public GameAudios gameAudios;
        public UIController uiController;
        public LaunchController launchController;

        /// <summary>
        /// Prefab names under Resources/UI; each is instantiated as a child of the UIController and
        /// renamed to exactly this name, dropping the "(Clone)" suffix Unity adds.
        /// </summary>
        static readonly string[] Views = { "MainMenu", "LevelSelector", "GamePanel", "PauseView", "PurchaseTipView",
            "CrystalPurchasePanel", "InfoPanel", "SettingsPanel", "WaitingPanel" };

        public static GameScene Build()
        {
            var s = new GameScene();
            CreateCamera("Main Camera", true);
            CreateCamera("Forefront Camera", false);
            Create<EventSystem>("EventSystem");
            s.ground = CreateGround();
            s.gameController = CreateGameController();
            s.effectManager = CreateEffectManager();
            s.advertisementController = Create<AdvertisementController>("AdvertisementController");
            s.purchaseController = Create<PurchaseController>("PurchaseController");
            s.gameAudios = CreateGameAudios();

            // The views are created inside setup, while the UIController is still inactive, so
            // they are already its children when it wakes.
            s.uiController = Create<UIController>("UIController", ui =>
            {
                foreach (var view in Views)
                    Object.Instantiate(Load("UI/" + view), ui.transform).name = view;
                ui.mainMenu = ui.GetView<MainMenuView>();
            });
            s.launchController = Object.Instantiate(Load("UI/LaunchController")).GetComponent<LaunchController>();
            return s;
        }

        /// <summary>
        /// Resources.Load returns null when no asset is at the path, so a missing prefab leaves a
        /// field null or makes Instantiate throw.
        /// </summary>
        internal static GameObject Load(string path) => Resources.Load<GameObject>(path);

        // Adds T to a new object and sets its inspector references before it wakes.
        internal static T Create<T>(string name, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            // Without this, AddComponent would run Awake at once, before setup could fill the
            // fields.
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        // Orthographic, looking straight down; the main one is tagged and raycasts for the EventSystem.
        internal static Camera CreateCamera(string name, bool main)
        {
            var camera = Create<Camera>(name);
            // Half the vertical view, so the screen shows 20 world units from top to bottom.
            camera.orthographicSize = 10;
            camera.transform.position = new Vector3(0, 20, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            if (main)
            {
                camera.tag = "MainCamera";
                camera.gameObject.AddComponent<PhysicsRaycaster>();
            }
            return camera;
        }

        internal static GameObject CreateGround()
        {
            var ground = new GameObject("LaunchBase") { tag = "Ground" };
            var box = ground.AddComponent<BoxCollider>();
            // The centre is half a unit down and the height is 1, which puts the top face at y =
            // 0, so the surface is that plane, from -100 to 100 in x and z.
            box.center = new Vector3(0, -0.5f, 0);
            box.size = new Vector3(200, 1, 200);
            return ground;
        }

        internal static GameController CreateGameController() => Create<GameController>("GameController", c =>
        {
            c.spherePrefab = Load("Sphere");
            c.creditHintPrefab = Load("UI/CreditHint");
            c.gearHintPrefab = Load("UI/GearHint");
        });

        internal static EffectManager CreateEffectManager() => Create<EffectManager>("EffectManager", e =>
        {
            e.shortSpreadEffectPrefab = Load("Effects/ShortSpreadEffect");
            e.longSpreadEffectPrefab = Load("Effects/LongSpreadEffect");
            e.collisionEffectPrefab = Load("Effects/CollisionEffect");
        });

        // One AudioSource per sound field.
        internal static GameAudios CreateGameAudios() => Create<GameAudios>("GameAudios", a =>
        {
            // GetFields without flags returns public fields only, so each public AudioSource field
            // gets its own source, and a new one needs no change here.
            foreach (FieldInfo f in typeof(GameAudios).GetFields())
                if (f.FieldType == typeof(AudioSource))
                    f.SetValue(a, a.gameObject.AddComponent<AudioSource>());
        });
    }
}
