/*
 * Animates a stopper and tints its bottom plate. On gear load it caches the Animator and the
 * Bottom renderer's material and subscribes to the parent Stopper's stop and release events. A
 * stop triggers Activate, plays a sound, vibrates, tints the plate and ties later tint changes to
 * the launcher's selection events. A release only triggers Deactivate.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class StopperView : MonoBehaviour, IGearLoadedListener
    {
        public Color selectedBottomColor;
        public Color unselectedBottomColor;

        private Animator _animator;

        // 停止器的底板的材质。
        private Material _bottomMat;
        
        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();

            Stopper stopper = GetComponentInParent<Stopper>();
            stopper.onStop.AddListener(OnStop);
            stopper.onRelease.AddListener(OnRelease);

            // Using .material gives this renderer its own material instance, so tinting does not
            // recolour other stoppers.
            _bottomMat = transform.Find("Bottom").GetComponent<Renderer>().material;
        }

        #region Callbacks

        private void OnStop(GameObject gobj, Player.Launcher launcher)
        {
            _animator.SetTrigger("Activate");

            // 关注底板颜色变化逻辑（3）：当圆开始与停止器碰撞反弹时，检测停止器激活了哪个发射器（launcher），
            // 然后监听这个发射器被选中、取消选择的事件；被选中时改变停止器底板的颜色，取消选择时恢复初始颜
            // 色。
            _bottomMat.SetColor("_TintColor", selectedBottomColor);
            launcher.onSelected.AddListener(() => { _bottomMat.SetColor("_TintColor", selectedBottomColor); });
            launcher.onDeselected.AddListener(() => { _bottomMat.SetColor("_TintColor", unselectedBottomColor); });

            GameAudios audios = GameAudios.instance;
            audios.stopper_Stop.Play();

            Vibration.VibrationController.instance.Impact();
        }

        private void OnRelease(GameObject gobj)
        {
            // Release leaves the plate colour as it is; only the launcher's selection events
            // change it afterwards.
            _animator.SetTrigger("Deactivate");
        }

        #endregion
    }
}
