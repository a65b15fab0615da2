/*
 * Removes a ball once it leaves the camera view. The first Sphere to wake subscribes a shared
 * handler to GameController.onGameStart. Once per level name, that handler recomputes the cached
 * camera frustum planes after any camera distance change has finished. FixedUpdate tests the
 * collider bounds against those planes every destroyCheckInterval frames. DestroySelf raises
 * onDestroyed before removing the object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Player
{
    public class Sphere : MonoBehaviour
    {
        public UnityEvent onLaunched;
        public UnityEvent onStopped;
        public UnityEvent onDestroyed;
        public float maximumDistanceFromOrigin { get; set; } = 20;
        public long destroyCheckInterval { get; set; } = 20;

        private Rigidbody _rigidbody;
        private new Collider _collider;
        /// <summary>
        /// Static, so the onGameStart subscription is made once for all spheres.
        /// </summary>
        private static bool _initialized;
        private static Coroutine _updateCameraPlanesCoroutine;
        private static string _lastUpdatedLevel;
        private static Plane[] _cameraPlanes;

        private void Awake()
        {
            if (!_initialized)
            {
                var gc = GameController.instance;

                UnityAction updateCameraPlanes = () =>
                {
                    var levelName = gc.levelName;

                    // A null level name always triggers a recalculation. A repeated non-null name
                    // is skipped.
                    if (levelName != null)
                    {
                        if (_lastUpdatedLevel == gc.levelName)
                            return;

                        _lastUpdatedLevel = gc.levelName;
                    }

                    // Stops any pending recalculation so only one coroutine writes the planes.
                    if (_updateCameraPlanesCoroutine != null)
                        gc.StopCoroutine(_updateCameraPlanesCoroutine);

                    _updateCameraPlanesCoroutine = gc.StartCoroutine(UpdateCameraPlanes());
                };
                gc.onGameStart.AddListener(updateCameraPlanes);
                // The first ball may wake inside the onGameStart of a game that is already starting.
                if (gc.playing)
                    updateCameraPlanes();

                _initialized = true;
            }

            _rigidbody = GetComponent<Rigidbody>();
            // A higher sleep threshold lets the body fall asleep at more kinetic energy than
            // usual.
            _rigidbody.sleepThreshold = 10;
            _collider = GetComponent<Collider>();
        }

        private static System.Collections.IEnumerator UpdateCameraPlanes()
        {
            // Clearing the planes pauses out-of-view removal until the camera settles.
            _cameraPlanes = null;

            while (GameController.instance.changingCameraDistance)
                yield return null;

            _cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        }

        private void FixedUpdate()
        {
            // With an interval of 20, checks happen on frames 0, 20, 40 and so on. FixedUpdate can
            // run several times or not at all in one frame, so such a frame may be checked more
            // than once or skipped. Kinematic bodies are never removed here.
            if (Time.frameCount % destroyCheckInterval != 0L || _rigidbody.isKinematic)
                return;

            if (_cameraPlanes != null && !GeometryUtility.TestPlanesAABB(_cameraPlanes, _collider.bounds))
                DestroySelf();
        }

        public void DestroySelf()
        {
            // Raised before Destroy so listeners such as skin views can detach themselves in time.
            onDestroyed.Invoke();
            Destroy(gameObject);
        }
    }
}
