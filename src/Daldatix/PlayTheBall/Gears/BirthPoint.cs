/*
 * Spawns the sphere for each game and reports it when it is launched. OnGearLoaded must run first,
 * because it subscribes to the controller's start and end events. On start, a kinematic sphere is
 * placed half a unit above this point with a launcher prefab as its child. The launcher's first
 * onLaunch raises onRelease with the sphere and clears the reference, and game end clears it too.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Player;

namespace Daldatix.PlayTheBall.Gears
{
    [System.Serializable]
    public class GearEvent : UnityEngine.Events.UnityEvent<GameObject> { }

    public class BirthPoint : MonoBehaviour, IFlatGear, IGearLoadedListener
    {
        [Tooltip("球体发射器的预制体。")] public GameObject launcherPrefab;

        public GearEvent onRelease;
        // 当前关卡中刚放下的 Sphere 的实例。
        public GameObject sphere { get; private set; }

        public void OnGearLoaded()
        {
            GameController game = GameController.instance;
            game.onGameStart.AddListener(OnGameStart);
            game.onGameEnd.AddListener(OnGameEnd);
        }

        void OnGameStart()
        {
            GameController game = GameController.instance;
            sphere = game.CreateSphere(true);
            sphere.transform.position = transform.position + new Vector3(0, 0.5f, 0);
            sphere.GetComponent<Rigidbody>().isKinematic = true;

            Launcher launcher = Instantiate(
                launcherPrefab, sphere.transform.position, Quaternion.identity, sphere.transform
            ).GetComponent<Launcher>();

            // Declared before assignment so the lambda can refer to itself and unsubscribe, which
            // makes onRelease fire only on the first launch.
            UnityEngine.Events.UnityAction action = null;
            action = () =>
            {
                launcher.onLaunch.RemoveListener(action);
                onRelease.Invoke(sphere);
                sphere = null;
            };
            launcher.onLaunch.AddListener(action);
        }

        void OnGameEnd(GameResult result)
        {
            if (sphere != null)
            {
                sphere  = null;
            }
        }
    }
}
