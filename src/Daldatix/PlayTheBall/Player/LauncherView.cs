/*
 * Presents a Launcher's states. Awake subscribes to the launcher's events, then detaches from it.
 * Those events drive the Animator triggers, the selection effect, sounds and a vibration, and show
 * a TrackIndicator child aimed along impulseDirection. The view destroys itself when the game ends
 * or when OnLaunched runs.
 */
using Daldatix.PlayTheBall.Vibration;
using UnityEngine;

namespace Daldatix.PlayTheBall.Player
{
    [RequireComponent(typeof(Animator))]
    public class LauncherView : MonoBehaviour
    {
        [System.Serializable]
        public class ForceIndicatorConfig
        {
            public Transform transform;

            public float offsetAdditive;

            public float offsetMutiplier;

        }

        private TrackIndicator _trackIndicator;
        private Animator _selectedEffect;
        private Animator _animator;
        private Launcher _launcher;

        private void Awake()
        {
            _trackIndicator = transform.Find("TrackIndicator").GetComponent<TrackIndicator>();
            _selectedEffect = transform.Find("SelectedEffect").GetComponent<Animator>();
            _animator = GetComponent<Animator>();
            // Found through the parent hierarchy, so this must run before the view unparents
            // itself below.
            _launcher = GetComponentInParent<Launcher>();

            _launcher.onSelected.AddListener(OnSelected);
            _launcher.onDeselected.AddListener(OnDeselected);
            _launcher.onAwake.AddListener(OnAwake);
            _launcher.onActivate.AddListener(OnActivate);
            _launcher.onDeactivate.AddListener(OnDeactivate);
            _launcher.onLaunch.AddListener(OnLaunch);
            _launcher.onStop.AddListener(OnStop);

            // After detaching, the view no longer follows the launcher, which is why OnAwake
            // copies the launcher position.
            transform.parent = null;
            GameController.instance.onGameEnd.AddListener((_) => Destroy(gameObject));
        }

        private void Start()
        {
            // Gives the indicator the launcher's target body as its origin object.
            _trackIndicator.origin = _launcher.targetRigidbody.gameObject;
        }
        private void OnSelected()
        {
            // Restarts the Idle state from time 0, so each new selection replays the effect from
            // the start.
            _selectedEffect.Play("Idle", 0, 0);
            _selectedEffect.SetBool("Selected", true);
        }

        private void OnDeselected()
        {
            _selectedEffect.SetBool("Selected", false);
        }

        private void OnAwake()
        {
            // Snaps the detached view onto the launcher's current position before playing the
            // activation.
            transform.position = _launcher.transform.position;
            _animator.SetTrigger("Activate");
            GameAudios.instance.launcher_Awake.Play();
            VibrationController.instance.Impact();
        }

        private void OnStop()
        {
            _animator.SetTrigger("Deactivate");
        }

        private void OnActivate()
        {
            _trackIndicator.gameObject.SetActive(true);
            // Aimed before RefrashPoints, so the first computed path already follows the current
            // impulse.
            _trackIndicator.transform.forward = _launcher.impulseDirection;
            _trackIndicator.RefrashPoints();
        }

        private void OnDeactivate()
        {
            _trackIndicator.gameObject.SetActive(false);
        }

        private void OnLaunch()
        {
            _animator.SetTrigger("Launch");
            _trackIndicator.gameObject.SetActive(false);
            GameAudios.instance.launcher_Launch.Play();
        }

        private void OnLaunched()
        {
            // Destroys the whole view object, including the indicator child.
            Destroy(gameObject);
        }

        private void FixedUpdate()
        {
            // Only while the launcher is awake does the indicator track the impulse direction each
            // physics step.
            if (!_launcher.awaked)
                return;

            _trackIndicator.transform.forward = _launcher.impulseDirection;
        }
    }
}
