// Stand-in for Unity's UnityEngine.EventSystems (EventSystem with the standalone input module's mouse handling, raycasters, pointer events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position, pressPosition, delta;
        public bool dragging, eligibleForClick;
        public GameObject pointerPress, pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        /// <summary>
        /// The event system argument is ignored in this stub, while Unity's constructor keeps it as
        /// the data's event system.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public Vector3 worldPosition;
    }

    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask = -1;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = GetComponent<Camera>();
            // The ray here has no length limit and is masked by eventMask alone, while Unity's
            // PhysicsRaycaster stops it at the camera's far clip plane and also masks it with the
            // camera's culling mask.
            foreach (var hit in Physics.CastAll(cam.ScreenPointToRay(eventData.position), 0, Mathf.Infinity, eventMask))
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, module = this, distance = hit.distance, worldPosition = hit.point });
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, PointerEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown(e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick(e);
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, e) => h.OnInitializePotentialDrag(e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag(e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag(e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag(e);

        // Handlers on the object: components of type T, Behaviours only when enabled on an active object.
        static List<T> Handlers<T>(GameObject go) => go == null ? new List<T>() : go.GetComponents<Component>()
            .Where(c => c is T && (!(c is Behaviour b) || b.enabled && b.gameObject.activeInHierarchy)).Cast<T>().ToList();

        public static bool Execute<T>(GameObject target, PointerEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
                try { functor(h, eventData); } catch (Exception ex) { Debug.LogException(ex); }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public int pixelDragThreshold = 10;
        PointerEventData _mouse;

        void OnEnable() { if (current == null) current = this; }
        /// <summary>
        /// Disabling the current system leaves current null here even if another EventSystem is
        /// enabled, while Unity falls back to the next enabled one.
        /// </summary>
        void OnDisable() { if (current == this) current = null; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in FindObjectsOfType<BaseRaycaster>())
                if (r.enabled && r.gameObject.activeInHierarchy) r.Raycast(eventData, raycastResults);
            // Results are ordered by distance alone, while Unity's comparer weighs camera depth,
            // sorting layers and sorting orders before distance.
            var sorted = raycastResults.OrderBy(r => r.distance).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        // The standalone input module's mouse processing for the left button.
        void Update()
        {
            // Unity has an input module do this work, but here the system itself reads the left
            // mouse button, and it sends no enter, exit, up, scroll or drop events.
            if (current != this) return;
            Vector2 pos = Input.mousePosition;
            var e = _mouse ?? (_mouse = new PointerEventData(this) { position = pos });
            e.delta = pos - e.position;
            e.position = pos;
            var hits = new List<RaycastResult>();
            RaycastAll(e, hits);
            e.pointerCurrentRaycast = hits.FirstOrDefault(h => h.gameObject != null);
            var over = e.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(0)) Press(e, over);
            if (Input.GetMouseButtonUp(0)) Release(e, over);
            Drag(e, pixelDragThreshold);
        }

        internal static void Press(PointerEventData e, GameObject over)
        {
            e.eligibleForClick = true;
            e.delta = Vector2.zero;
            e.dragging = false;
            e.pressPosition = e.position;
            e.pointerPress = ExecuteEvents.ExecuteHierarchy(over, e, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            e.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (e.pointerDrag != null) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.initializePotentialDrag);
        }

        internal static void Drag(PointerEventData e, int threshold)
        {
            if (e.delta.sqrMagnitude == 0 || e.pointerDrag == null) return;
            if (!e.dragging && (e.pressPosition - e.position).sqrMagnitude >= threshold * threshold)
            {
                ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.beginDragHandler);
                e.dragging = true;
            }
            if (!e.dragging) return;
            if (e.pointerPress != e.pointerDrag)
            {
                e.eligibleForClick = false;
                e.pointerPress = null;
            }
            ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.dragHandler);
        }

        internal static void Release(PointerEventData e, GameObject over)
        {
            if (e.eligibleForClick && e.pointerPress != null && e.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                ExecuteEvents.Execute(e.pointerPress, e, ExecuteEvents.pointerClickHandler);
            e.eligibleForClick = false;
            e.pointerPress = null;
            if (e.pointerDrag != null && e.dragging) ExecuteEvents.Execute(e.pointerDrag, e, ExecuteEvents.endDragHandler);
            e.dragging = false;
            e.pointerDrag = null;
        }
    }
}
