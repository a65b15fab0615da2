/*
 * Stops a Player-tagged ball entering it and gives it a launcher; the ball is released when that
 * launcher launches.
 */
using UnityEngine;
using UnityEngine.Events;
using Daldatix.PlayTheBall.Player;

namespace Daldatix.PlayTheBall.Gears
{
    public class Stopper : MonoBehaviour, IRedirectingGear
    {
        [Tooltip("球体发射器的预制体。")] public GameObject launcherPrefab;

        public StopperStopEvent onStop;
        public GearEvent onRelease;

        private void OnTriggerEnter(Collider other)
        {
            GameObject sphere = other.gameObject;
            if (sphere.tag != "Player")
                return;

            Rigidbody rigid = sphere.GetComponent<Rigidbody>();
            // Zeroed and made kinematic so physics stops moving it; Launcher.Launch makes it
            // non-kinematic again.
            rigid.velocity = Vector3.zero;
            rigid.isKinematic = true;
            sphere.transform.position = transform.position + new Vector3(0, 0.5f, 0);
            sphere.GetComponent<Sphere>().onStopped.Invoke();

            // The launcher becomes a child of the ball, so its Awake finds the ball's Rigidbody
            // through GetComponentInParent, and it moves and is destroyed with the ball.
            Launcher launcher = Instantiate(
                launcherPrefab, sphere.transform.position, Quaternion.identity, sphere.transform
            ).GetComponent<Launcher>();

            // Declared before assignment so the lambda can remove itself, which makes onRelease
            // fire only on the first launch.
            UnityAction action = null;
            action = () =>
            {
                launcher.onLaunch.RemoveListener(action);
                onRelease.Invoke(sphere);
            };
            launcher.onLaunch.AddListener(action);
            // Fires after the release listener is in place.
            onStop.Invoke(sphere, launcher);
        }

        // The ball's track ends here.
        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            return null;
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
