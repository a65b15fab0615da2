/*
 * Binds a panel's Snapping toggle and GridSize field to a translate gizmo. It first copies the
 * gizmo's current settings into the controls, then writes later edits back to the gizmo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    public class TranslateGizmoUI : MonoBehaviour
    {
        [Tooltip("该面板对应的移动工具。")]
        public TranslateGizmo gizmo;
        
        private Toggle _snapping;

        private InputField _gridSize;

        private void Awake()
        {
            _snapping = transform.Find("Snapping").GetComponent<Toggle>();
            _gridSize = transform.Find("GridSize").GetComponent<InputField>();

            _snapping.isOn = gizmo.snapping;
            _gridSize.text = gizmo.gridSize.ToString();
            // The grid size field is shown only while snapping is on, both at start and on every
            // toggle.
            _gridSize.gameObject.SetActive(_snapping.isOn);

            _snapping.onValueChanged.AddListener((toggled) =>
            {
                gizmo.snapping = toggled;
                _gridSize.gameObject.SetActive(toggled);
            });

            _gridSize.contentType = InputField.ContentType.DecimalNumber;

            _gridSize.onValueChanged.AddListener((text) =>
            {
                // Text that fails to parse, such as an empty field during editing, and zero are
                // both ignored, and the previous size is kept; zero is refused because UpdateDrag
                // divides by gridSize.
                if (!float.TryParse(text, out float value) || value == 0f) return;
                gizmo.gridSize = value;
            });
        }
    }
}
