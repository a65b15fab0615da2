/*
 * Keeps this visual on the gizmo's target: it moves there when the gizmo activates and then
 * follows each position the gizmo reports.
 */
using UnityEngine;
using Daldatix.PlayTheBall.LevelCreator.Gizmos;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    public class TranslateGizmoView : MonoBehaviour
    {
        private TranslateGizmo _gizmo;

        private void Awake()
        {
            // Expects a TranslateGizmo on this object or one of its parents.
            _gizmo = GetComponentInParent<TranslateGizmo>();

            _gizmo.onActivate.AddListener(OnActivate);
            _gizmo.onPositionChanged.AddListener(OnPositionChanged);
        }

        private void OnActivate()
        {
            transform.position = _gizmo.targetPosition;
        }

        private void OnPositionChanged(Vector3 pos)
        {
            transform.position = pos;
        }
    }
}
