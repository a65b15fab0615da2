/*
 * Lets the user drag the selected object across the ground with the pointer. Activating the gizmo
 * attaches a private listener component to the target, and that listener passes the event system's
 * drag callbacks back here; deactivating it destroys the listener. On press the gizmo records the
 * offset between the object and the ground point under the pointer. Each drag event then casts a
 * ray onto the ground collider, adds that offset, optionally rounds x and z to the grid, and
 * writes the result through targetPosition so position listeners are told.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    public class TranslateGizmo : BaseGizmo
    {
        [Tooltip("是否对其到网格。")]
        public bool snapping = false;

        [Tooltip("网格大小。")]
        public float gridSize = 1f;

        /// <summary>
        /// True between the begin-drag and end-drag callbacks; deactivation also clears it if a
        /// drag is still running.
        /// </summary>
        public bool dragging { get; private set; }

        /// <summary>
        /// Setting this moves the target and raises onPositionChanged, so views that follow the
        /// target stay in step. Writing the transform directly would skip the event.
        /// </summary>
        public Vector3 targetPosition
        {
            get { return target.transform.position; }
            set
            {
                target.transform.position = value;
                onPositionChanged.Invoke(value);
            }
        }
        
        public PositionChangedEvent onPositionChanged;
        
        /// <summary>
        /// Target position minus the ground hit under the pointer at press time, so the object
        /// keeps its grab point instead of jumping its pivot under the cursor.
        /// </summary>
        private Vector3 _dragOffset;

        private GroundDragListener _dragListener;

        private Collider _groundCollider;

        private void Awake()
        {
            // Needs an object tagged Ground with a Collider in the scene when this component
            // wakes; every drag position is projected onto that collider.
            _groundCollider = GameObject.FindGameObjectWithTag("Ground").GetComponent<Collider>();

            onActivate.AddListener(() =>
            {
                _dragListener = target.AddComponent<GroundDragListener>();
                _dragListener.gizmo = this;
            });

            onDeactivate.AddListener(() =>
            {
                dragging = false;
                Destroy(_dragListener);
                _dragListener = null;
            });
        }

        private void SetDragOffset(Vector3 screenPos)
        {
            _dragOffset = target.transform.position - GetGroundPosition(screenPos);
        }

        private void StartDrag()
        {
            dragging = true;
        }

        private void UpdateDrag(Vector3 screenPos)
        {
            var pos = GetGroundPosition(screenPos) + _dragOffset;
            if (snapping)
            {
                // Only x and z are snapped; y stays at the ground hit plus the offset. Example:
                // gridSize 0.5 and x 1.3 gives 1.3 / 0.5 = 2.6, which rounds to 3, so x becomes
                // 1.5.
                pos.x = Mathf.Round(pos.x / gridSize) * gridSize;
                pos.z = Mathf.Round(pos.z / gridSize) * gridSize;
            }
            targetPosition = pos;
        }

        private void StopDrag()
        {
            dragging = false;
        }

        private Vector3 GetGroundPosition(Vector2 screenPos)
        {
            // A ray that misses the ground keeps the target where it is.
            if (!_groundCollider.Raycast(Camera.main.ScreenPointToRay(screenPos), out var hit, 100))
                return target.transform.position - _dragOffset;
            return hit.point;
        }

        [System.Serializable]
        public class PositionChangedEvent : UnityEvent<Vector3>
        {
        }

        /// <summary>
        /// Added to the target object so that drag events aimed at the target reach it; it only
        /// forwards them to the owning gizmo.
        /// </summary>
        private class GroundDragListener : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler,
            IDragHandler, IEndDragHandler
        {
            public TranslateGizmo gizmo;

            /// <summary>
            /// Runs on pointer press, before the drag threshold is passed, so the offset comes from
            /// the press point and not from where the drag starts.
            /// </summary>
            public void OnInitializePotentialDrag(PointerEventData eventData)
            {
                gizmo.SetDragOffset(eventData.position);
            }

            public void OnBeginDrag(PointerEventData eventData)
            {
                gizmo.StartDrag();
            }

            public void OnDrag(PointerEventData eventData)
            {
                gizmo.UpdateDrag(eventData.position);
            }

            public void OnEndDrag(PointerEventData eventData)
            {
                gizmo.StopDrag();
            }
        }
    }
}
