/*
 * Turns pointer input into control of the currently selected Launcher. A click picks the launcher
 * through the EventSystem click handler. A press then starts a drag in one of two ways: directly
 * on the object named "LaunchBase", or on another non-UI hit once the pointer has moved past the
 * EventSystem drag threshold. Each following frame passes the hit point to OnDrag, which turns its
 * distance from the launcher into an impulse and activates or deactivates the launcher around
 * activationRadius. Release launches an activated launcher and removes this component; otherwise
 * it stops the launcher.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.Player
{
    public class LauncherScreenInput : MonoBehaviour, IPointerClickHandler
    {
        [Tooltip("激活装置所需要的拖拽距离。")]
        public float activationRadius = 3.0f;
        [Tooltip("将拖拽距离转换成冲击力时使用的因数。")]
        public float impulseMultiplier = 1.0f;

        private Launcher _launcher;
        private GameObject _ground;
        /// <summary>
        /// Object hit when the press began; null means no press is being tracked. It becomes the
        /// ground once a drag takes over.
        /// </summary>
        private GameObject _touchedGObj;
        /// <summary>
        /// Screen position of the press, used to measure how far the pointer has moved before a
        /// drag starts.
        /// </summary>
        private Vector3 _initialMousePosition;
        private LayerMask _uiMask;

        private void Awake()
        {
            _launcher = GetComponent<Launcher>();
            // Losing selection during a press cancels it through Deselect.
            _launcher.onDeselected.AddListener(Deselect);
            _ground = GameObject.Find("LaunchBase");
            _uiMask = LayerMask.GetMask("UI");
        }

        public void Deselect()
        {
            if (_touchedGObj == null)
                return;

            _touchedGObj = null;

            // Only an awakened launcher is deactivated and stopped. A press that never became a
            // drag is simply forgotten.
            if (_launcher.awaked)
            {
                _launcher.Deactivate();
                _launcher.StopLaunch();
            }
        }

        private void Update()
        {
            // Every launcher has this component, but only the selected one reacts to the pointer.
            if (Launcher.selected != _launcher)
                return;

            if (_touchedGObj == null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (!TryGetMouseHit(out var hit))
                        return;

                    _touchedGObj = hit.gameObject;
                    _initialMousePosition = Input.mousePosition;

                    // A press directly on the ground starts the drag at once, in the same frame.
                    if (_touchedGObj == _ground)
                    {
                        _launcher.AwakeLauncher();
                        OnDrag(hit.worldPosition);
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    if (_launcher.activated)
                    {
                        _launcher.Launch();
                        // Removes only this input component, so the launched launcher no longer
                        // responds to presses.
                        Destroy(this);
                    }
                    else
                        _launcher.StopLaunch();

                    _touchedGObj = null;
                }
                else
                {
                    if (!TryGetMouseHit(out var hit))
                        return;

                    // A press that began on another object takes over as a drag only after moving
                    // more than pixelDragThreshold screen pixels. Below that it does nothing this
                    // frame.
                    if (_touchedGObj != _ground)
                        if (Vector3.Distance(Input.mousePosition, _initialMousePosition) > EventSystem.current.pixelDragThreshold)
                        {
                            _touchedGObj = _ground;
                            _launcher.AwakeLauncher();
                        }
                        else
                            return;

                    OnDrag(hit.worldPosition);
                }
            }
        }

        private bool TryGetMouseHit(out RaycastResult result)
        {
            var eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };

            var results = new System.Collections.Generic.List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);

            // RaycastAll sorts hits nearest first. When the top hit comes from a GraphicRaycaster,
            // the pointer is over UI and counts as no hit.
            if (results.Count == 0 || results[0].module is GraphicRaycaster)
            {
                result = default;
                return false;
            }

            result = results[0];
            return true;
        }

        private void OnDrag(Vector3 groundHitPoint)
        {
            // The impulse is -vec, pointing from the launcher toward the pointer. Example:
            // launcher at the origin, hit at (4,0,0), radius 3, multiplier 1: dist is 4, the
            // impulse is (4,0,0) and the launcher activates. Moving back to dist 2 deactivates it
            // and keeps the last impulse.
            var vec = transform.position - groundHitPoint;
            var dist = vec.magnitude;
            var activate = false;

            if (!_launcher.activated)
            {
                if (dist < activationRadius)
                    return;

                activate = true;
            }
            else if (dist < activationRadius)
            {
                _launcher.Deactivate();
                return;
            }

            // SetImpulse runs before Activate, so activation listeners read the new impulse.
            _launcher.SetImpulse(-vec * impulseMultiplier);

            if (activate)
                _launcher.Activate();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Ignores clicks that ended a drag. Also ignores clicks on the launcher already
            // selected, so the click sound does not repeat.
            if (eventData.dragging || Launcher.selected == _launcher)
                return;

            Launcher.selected = _launcher;
            GameAudios.instance.button_Click.Play();
        }
    }
}
