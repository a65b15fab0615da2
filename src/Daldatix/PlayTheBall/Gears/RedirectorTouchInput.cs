/*
 * Each tap that was not a drag advances the parent Redirector's direction by one enum step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Daldatix.PlayTheBall.Gears
{
    public class RedirectorTouchInput : MonoBehaviour, IPointerClickHandler, IDragHandler
    {
        Redirector _redirector;

        void Awake()
        {
            _redirector = GetComponentInParent<Redirector>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!eventData.dragging)
            {
                _redirector.direction = GetNextDirection(_redirector.direction);
            }
        }

        /// <summary>
        /// Implementing IDragHandler lets the event system track drags here, so a drag release has
        /// dragging set and is not taken as a tap.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        Redirector.Direction GetNextDirection(Redirector.Direction dir)
        {
            int intDir = (int)dir;
            // A value k becomes k + 1, and Left wraps to the zero value.
            return (Redirector.Direction)(intDir == (int)Redirector.Direction.Left ? 0 : intDir + 1);
        }
    }
}
