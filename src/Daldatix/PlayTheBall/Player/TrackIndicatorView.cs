/*
 * Copies TrackIndicator points into the LineRenderer each time they are refreshed.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Player
{
    [RequireComponent(typeof(LineRenderer))]
    public class TrackIndicatorView : MonoBehaviour
    {
        private LineRenderer _lineRenderer;
        private TrackIndicator _trackIndicator;

        private void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
            _trackIndicator = GetComponentInParent<TrackIndicator>();
            _trackIndicator.onPointsRefrashed.AddListener(OnPointsRefrashed);
        }

        private void OnPointsRefrashed()
        {
            var points = _trackIndicator.points;
            _lineRenderer.positionCount = points.Count;

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                // Lowers each point by 0.49, undoing almost all of the indicator's 0.5 lift so the
                // line sits just above the start height.
                point.y -= 0.49f;
                _lineRenderer.SetPosition(i, point);
            }
        }
    }
}
