/*
 * Wires the rotate panel's controls to its RotateGizmo. A toggle shows a numeric field prefilled
 * with the current rotation, typing a valid number sets the rotation directly, and the left and
 * right buttons turn by one step and refresh the field. The controls are found by child name on
 * Awake, so the panel must contain EnterRotation, TurnLeft, TurnRight and RotationValue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    // 旋转 Gizmo 对应的 UI。
    public class RotateGizmoUI : MonoBehaviour
    {
        [Tooltip("该面板对应的移动工具。")]
        public RotateGizmo gizmo;

        private Toggle _enterRotation;
        private Button _turnLeft;
        private Button _turnRight;

        private void Awake()
        {
            _enterRotation = transform.Find("EnterRotation").GetComponent<Toggle>();
            _turnLeft = transform.Find("TurnLeft").GetComponent<Button>();
            _turnRight = transform.Find("TurnRight").GetComponent<Button>();
            InputField rotInputField = transform.Find("RotationValue").GetComponent<InputField>();

            // 改变旋转值输入框显示的监听与处理。
            _enterRotation.onValueChanged.AddListener(toggled =>
            {
                rotInputField.gameObject.SetActive(toggled);

                if (toggled)
                {
                    // The field is refreshed only when it is shown; while hidden it keeps its old
                    // text.
                    rotInputField.text = gizmo.targetRotation.ToString();
                }
            });

            // 只能输入浮点数。
            rotInputField.contentType = InputField.ContentType.DecimalNumber;
            rotInputField.onValueChanged.AddListener(text =>
            {
                float rot;
                // Partial input such as "-" or "." fails to parse and leaves the rotation
                // unchanged.
                if (!float.TryParse(text, out rot))
                {
                    return;
                }

                gizmo.targetRotation = rot;
            });

            _turnLeft.onClick.AddListener(() =>
            {
                gizmo.TurnLeft();
                // After a turn the field shows the snapped angle as read back from the target,
                // e.g. 315 rather than -45.
                rotInputField.text = gizmo.targetRotation.ToString();
            });

            _turnRight.onClick.AddListener(() =>
            {
                gizmo.TurnRight();
                rotInputField.text = gizmo.targetRotation.ToString();
            });
        }
    }
}
