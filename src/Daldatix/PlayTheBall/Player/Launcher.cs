/*
 * Launches the ball it sits on. The newest launcher becomes the selected one; a drag awakes it,
 * activates it beyond a distance and sets the impulse, and the release launches the ball.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Player
{
    public class Launcher : MonoBehaviour
    {
        private static Launcher _selected;
        public static Launcher selected
        {
            get { return _selected; }
            set
            {
                // Reassigning the same launcher fires nothing; otherwise the old one gets
                // onDeselected before the new one gets onSelected, and either side may be null.
                if (_selected == value)
                    return;
                Launcher previous = _selected;
                _selected = value;
                if (previous)
                    previous.onDeselected.Invoke();
                if (value)
                    value.onSelected.Invoke();
            }
        }

        public UnityEvent onSelected;
        public UnityEvent onDeselected;
        public UnityEvent onAwake;
        public UnityEvent onActivate;
        public UnityEvent onDeactivate;
        public UnityEvent onLaunch;
        public UnityEvent onStop;

        private Vector3 _impulse;

        public Rigidbody targetRigidbody { get; private set; }
        public bool awaked { get; private set; }
        public bool activated { get; private set; }
        public Vector3 impulseDirection => _impulse.normalized;

        private void Awake()
        {
            // Searches this object first, then its parents, which finds the ball's Rigidbody when
            // the launcher sits under the ball.
            targetRigidbody = GetComponentInParent<Rigidbody>();
        }

        private void Start()
        {
            // Selecting in Start makes the most recently started launcher the selected one.
            selected = this;
        }

        public void AwakeLauncher()
        {
            awaked = true;
            onAwake.Invoke();
        }

        public void Activate()
        {
            activated = true;
            onActivate.Invoke();
        }

        public void Deactivate()
        {
            activated = false;
            onDeactivate.Invoke();
        }

        // The ball is launched along the ground.
        public void SetImpulse(Vector3 impulse)
        {
            // Example: (3, 2, 4) is stored as (3, 0, 4), and impulseDirection is then (0.6, 0,
            // 0.8).
            impulse.y = 0;
            _impulse = impulse;
        }

        public void Launch()
        {
            awaked = false;
            activated = false;
            // Clears the selection only when this launcher holds it, so a newer selected launcher
            // stays selected.
            if (selected == this)
                selected = null;

            targetRigidbody.isKinematic = false;
            targetRigidbody.AddForce(_impulse, ForceMode.Impulse);
            onLaunch.Invoke();
            targetRigidbody.GetComponent<Sphere>().onLaunched.Invoke();
            // Runs after onLaunch, where Stopper releases the ball, and after the ball's
            // onLaunched; Unity destroys the object at the end of the frame.
            Destroy(gameObject);
        }

        public void StopLaunch()
        {
            awaked = false;
            onStop.Invoke();
        }
    }
}
