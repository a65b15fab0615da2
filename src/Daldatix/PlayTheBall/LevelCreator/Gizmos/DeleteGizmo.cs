/*
 * Deletes a gear by activation alone: activating the gizmo attaches a component that destroys the
 * target and clears the creator's selection.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.LevelCreator.Gizmos
{
    // 删除的 Gizmo，用于在关卡创建场景的编辑模式下删除已添加的齿轮。
    public class DeleteGizmo : BaseGizmo
    {
        private void Awake()
        {
            // 激活时，为目标游戏对象添加自毁组件。
            onActivate.AddListener(() =>
            {
                // Destruction is deferred to the new component's Start, which runs after this
                // handler returns.
                target.AddComponent<SelfDestroyer>();
                LevelCreator.instance.selectedGear = null;
            });
        }

        // 该组件被添加到要删除的目标上，用于销毁游戏对象。
        private class SelfDestroyer : MonoBehaviour
        {
            private void Start()
            {
                Destroy(gameObject);
            }
        }
    }
}
