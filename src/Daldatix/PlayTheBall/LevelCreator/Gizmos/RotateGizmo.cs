/*
 * Turns the target about the vertical axis in steps of turningAngle, snapping to multiples of it,
 * and raises onRotationChanged for each change.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    // 旋转 Gizmo，用于设置物体的旋转。
    public class RotateGizmo : BaseGizmo
    {
        [System.Serializable]
        public class RotationChangedEvent : UnityEvent<float> { }

        public RotationChangedEvent onRotationChanged;

        [Tooltip("每一次旋转的角度。")]
        public float turningAngle = 45.0f;

        // 目标当前的旋转角度。
        public float targetRotation
        {
            get { return target.transform.eulerAngles.y; }

            set
            {
                // 设置目标的角度。
                target.transform.eulerAngles = new Vector3(0.0f, value, 0.0f);

                // A single turn raises this event twice: once for the raw value and once for the
                // snapped one.
                onRotationChanged.Invoke(value);
            }
        }

        public void TurnLeft()
        {
            targetRotation -= turningAngle;
            DoSnap();
        }

        public void TurnRight()
        {
            targetRotation += turningAngle;
            DoSnap();
        }

        private void DoSnap()
        {
            // With 45 and a rotation of 100, TurnRight gives 145, and 145/45 rounds to 3, so the
            // result is 135. Turning left from 0 gives -45, which the getter reads back as 315.
            targetRotation = Mathf.Round(targetRotation / turningAngle) * turningAngle;
        }
    }
}
