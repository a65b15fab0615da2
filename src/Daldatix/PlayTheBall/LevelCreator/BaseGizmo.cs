/*
 * Base for level-editor gizmos. Activate shows the gizmo and its optional UI panel, stores the
 * target and raises onActivate; Deactivate hides both, clears the target and raises onDeactivate.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.LevelCreator
{
    // Gizmo 的基类。
    public abstract class BaseGizmo : MonoBehaviour
    {
        [Tooltip("编辑工具对应的 UI 面板。")]
        public Transform panel;

        [HideInInspector]
        public UnityEvent onActivate;
        [HideInInspector]
        public UnityEvent onDeactivate;

        // 激活的目标。
        public GameObject target { get; private set; }

        // 激活 Gizmo。
        public void Activate(GameObject target)
        {
            gameObject.SetActive(true);

            if (panel)
            {
                panel.gameObject.SetActive(true);
            }

            // The target is set before onActivate so listeners can read it.
            this.target = target;

            onActivate.Invoke();
        }

        // 停用 Gizmo。
        public void Deactivate()
        {
            gameObject.SetActive(false);

            if (panel)
            {
                panel.gameObject.SetActive(false);
            }

            // It is cleared before onDeactivate, so those listeners see null.
            target = null;

            onDeactivate.Invoke();
        }
    }
}
