/*
 * Predicts a ball path as a polyline, starting from this transform's forward direction and
 * recomputed every Update and on request. It sphere-casts with radius 0.5 from half a unit above
 * the transform. Solid hits reflect the path, Player-tagged colliders and triggers are passed
 * through, and IRedirectingGear colliders redirect it. This repeats until the distance budget is
 * spent or the hit limit is exceeded. Results are exposed through points and onPointsRefrashed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Player
{
    public class TrackIndicator : MonoBehaviour
    {
        [Tooltip("起始对象。运动路径不会计算与它的碰撞。")]
        public GameObject origin;

        [Tooltip("最大的计算距离。")]
        public float maximumDistance = 10;

        [Tooltip("射线检测时使用的层遮罩。")]
        public LayerMask layerMask = -1;

        public UnityEvent onPointsRefrashed;
        public IReadOnlyList<Vector3> points => _points;

        /// <summary>
        /// An eleventh hit marks the path as failed.
        /// </summary>
        private const int kMaximumRaycastCount = 10;
        private List<Vector3> _points = new List<Vector3>();

        private void Update()
        {
            RefrashPoints();
        }

        public void RefrashPoints()
        {
            _points.Clear();
            var failed = false;
            var distance = maximumDistance;
            Vector3 position = transform.position;
            // Raises the start by the cast radius.
            position.y += 0.5f;
            Vector3 forward = transform.forward;
            _points.Add(position);

            int raycastCount = 0;

            // A local function that recurses once per hit, sharing position, forward, distance and
            // the hit count with the enclosing method. Recursion is bounded by
            // kMaximumRaycastCount.
            void Cast()
            {
                if (Physics.SphereCast(
                position,
                0.5f, forward, out var hit,
                distance, layerMask,
                QueryTriggerInteraction.Collide))
                {
                    raycastCount++;

                    if (raycastCount > kMaximumRaycastCount)
                    {
                        failed = true;
                        return;
                    }
                    
                    // Backs off along the normal by the radius, which is the sphere's centre at
                    // contact.
                    position = hit.point + hit.normal * 0.5f;
                    // Spends the travelled part of the budget. Example: maximumDistance 10 with a
                    // hit at 4 leaves 6 for the next cast.
                    distance -= hit.distance;
                    _points.Add(position);

                    IRedirectingGear redirectingGear = hit.collider.GetComponent<IRedirectingGear>();

                    if (redirectingGear is null)
                    {
                        if (hit.collider.tag == "Player" || hit.collider.isTrigger)
                            position += forward * 0.1f;
                        else
                            forward = Vector3.Reflect(forward, hit.normal);
                    }
                    else
                    {
                        var result = redirectingGear.Redirect(position, forward);

                        // A null result means the path cannot continue; failed suppresses the
                        // final straight segment.
                        if (result is null)
                        {
                            failed = true;
                            return;
                        }

                        var res = result.Value;
                        position = res.position;
                        forward = res.forward;
                        _points.Add(position);
                    }

                    Cast();
                }
            }

            Cast();

            // On success, the path ends with a straight run covering the remaining distance. On
            // failure, it ends at the last hit point.
            if (!failed)
                _points.Add(position + forward * distance);

            onPointsRefrashed.Invoke();
        }
    }
}
