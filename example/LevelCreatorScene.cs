using Daldatix.PlayTheBall;
using UnityEngine;
using UnityEngine.EventSystems;
using static Example.GameScene;

namespace Example
{
    // The roots of the level creator's scene; the editor with its gizmos and panels is the prefab LevelCreator/LevelCreator.
    public class LevelCreatorScene
    {
        public Camera mainCamera, forefrontCamera;
        public GameObject ground;
        public GameController gameController;
        public Daldatix.PlayTheBall.LevelCreator.LevelCreator creator;

        public static LevelCreatorScene Build()
        {
            var s = new LevelCreatorScene();
            s.mainCamera = CreateCamera("Main Camera", true);
            s.forefrontCamera = CreateCamera("Forefront Camera", false);
            foreach (var camera in new[] { s.mainCamera, s.forefrontCamera })
            {
                // The side view, as the creator's ViewAngle.Side sets it.
                camera.transform.position = new Vector3(-20, 20, -20);
                camera.transform.LookAt(Vector3.zero);
            }
            var placingGearRaycaster = s.forefrontCamera.gameObject.AddComponent<PhysicsRaycaster>();
            placingGearRaycaster.eventMask = LayerMask.GetMask("Forefront");
            placingGearRaycaster.enabled = false;
            Create<EventSystem>("EventSystem");

            // On the UI layer: in play the main raycaster sees only that layer, and the launcher is dragged on the ground.
            s.ground = CreateGround();
            s.ground.layer = 5;
            s.ground.AddComponent<MeshRenderer>();

            s.gameController = CreateGameController();
            CreateEffectManager();
            CreateGameAudios();
            Create<ApplicationLoader>("[ApplicationLoader]");

            s.creator = Object.Instantiate(Load("LevelCreator/LevelCreator")).GetComponent<Daldatix.PlayTheBall.LevelCreator.LevelCreator>();
            s.creator.mapRoot = new GameObject("Map").transform;
            s.creator.placingGearRaycaster = placingGearRaycaster;
            return s;
        }
    }
}
