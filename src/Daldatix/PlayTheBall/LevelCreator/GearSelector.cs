/*
 * Lets a placed gear be picked in the level creator: a pointer press makes its game object the
 * creator's selected gear.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Daldatix.PlayTheBall.LevelCreator
{
    // 齿轮选择器，和齿轮一起添加到预制件上。在编辑模式下可以通过鼠标左键来选择组件。
    public class GearSelector : MonoBehaviour, IPointerDownHandler
    {
        public int gearId { get; set; }

        private void Start()
        {
            LevelCreator.instance.onModeChanged.AddListener(mode =>
            {
                // The component is enabled only while the creator is in Edit mode; the listener
                // stays registered for the component's lifetime.
                enabled = mode == LevelCreatorMode.Edit;
            });
        }

        // 当指针按下齿轮选择器时，将当前齿轮选择器的游戏对象设置为关卡创建器当前选中的齿轮。
        public void OnPointerDown(PointerEventData eventData)
        {
            LevelCreator.instance.selectedGear = gameObject;
        }
    }
}
