/*
 * Keeps the gizmo's visible object on the target: on activation it moves to the target's position
 * and copies its yaw, and each rotation change copies the yaw again while keeping its own x and z
 * tilt.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    // 具体负责表示 Gizmo 的游戏对象。方便美工实现。
    public class RotateGizmoView : MonoBehaviour
    {
        private RotateGizmo _gizmo;

        private void Awake()
        {
            // Awake subscribes, so the parent RotateGizmo must already exist when this object
            // wakes.
            _gizmo = GetComponentInParent<RotateGizmo>();

            _gizmo.onActivate.AddListener(OnActivate);
            _gizmo.onRotationChanged.AddListener(SetRotation);
        }

        private void OnActivate()
        {
            transform.position = _gizmo.target.transform.position;
            SetRotation(_gizmo.targetRotation);
        }

        // 设置 Gizmo 本身的旋转。
        private void SetRotation(float rot)
        {
            Vector3 eulerAngles = transform.eulerAngles;
            eulerAngles.y = rot;
            transform.eulerAngles = eulerAngles;
        }
    }
}
