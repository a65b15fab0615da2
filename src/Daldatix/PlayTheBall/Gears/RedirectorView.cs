/*
 * Shows which way a redirector points by lighting one indicator slot on a child renderer, and adds
 * vibration when it emits and a sound when its direction changes. On gear load it finds the
 * renderer, subscribes to the redirector's direction-change event and paints the starting
 * direction. Every later change repaints through the same routine, which remembers the last lit
 * slot so exactly one indicator is lit at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    public class RedirectorView : BaseEmitterView
    {
        [System.Serializable]
        public class ActiveMaterials
        {
            public Material front;
            public Material back;
            public Material left;
            public Material right;
        }

        [Tooltip("未激活方向的指示灯的材质。")]
        public Material inactiveMaterial;

        [Tooltip("各个方向上指示灯被激活时的材质。")]
        public ActiveMaterials activeMaterials;

        // 用于获取指示灯具有对应方向的索引。
        private readonly Dictionary<Redirector.Direction, int> kIndexMap = new Dictionary<Redirector.Direction, int>()
        {
            {Redirector.Direction.Front, 3},
            {Redirector.Direction.Right, 2},
            {Redirector.Direction.Back, 1},
            {Redirector.Direction.Left, 4},
        };

        private Renderer _renderer;

        // 激活的指示灯的材质的索引。
        private int _activeMatIndex = -1;

        public override void OnGearLoaded()
        {
            base.OnGearLoaded();

            // The renderer must be cached before RawUpdateMaterials runs below, because that
            // method reads it.
            _renderer = transform.Find("Cylinder001").GetComponent<Renderer>();

            // The view expects its emitter to be a Redirector; any other type gives null here and
            // the next line throws.
            Redirector redirector = emitter as Redirector;
            redirector.onDirectionChanged.AddListener(OnDirectionChanged);
            // 更新指示灯的显示。
            RawUpdateMaterials(redirector.direction);
        }

        protected override void OnEmit(GameObject target)
        {
            base.OnEmit(target);

            VibrationController.instance.Impact();
        }

        // 重定向器的方向改变时，更新指示灯和播放动效。
        private void OnDirectionChanged(Redirector.Direction direction)
        {
            // 更新指示灯的显示。
            RawUpdateMaterials(direction);

            GameAudios audios = GameAudios.instance;
            audios.redirector_ChangeDirection.Play();
        }

        // 更新指示灯的显示。
        private void RawUpdateMaterials(Redirector.Direction direction)
        {
            // The array is edited and then assigned back below, because changing the returned
            // array alone does not update the renderer.
            Material[] materials = _renderer.sharedMaterials;

            // 如果索引是 -1，指示灯未被激活，这是游戏开始时的初始方向；否则，修改上一个激活的指示灯材质为未激活的材质。
            if (_activeMatIndex != -1)
            {
                // Turning the previous slot off first keeps a single lit indicator, e.g. going
                // Front to Right resets slot 3 and lights slot 2.
                materials[_activeMatIndex] = inactiveMaterial;
            }

            // 被激活的指示灯的索引。
            int activeIdx = kIndexMap[direction];
            // 修改它的材质。
            materials[activeIdx] = GetActiveMaterial(direction);

            _renderer.sharedMaterials = materials;

            // 保存索引。
            _activeMatIndex = activeIdx;
        }

        // 获取对应方向相应的指示灯被激活的材质。
        private Material GetActiveMaterial(Redirector.Direction direction)
        {
            switch (direction)
            {
                case Redirector.Direction.Front:
                    return activeMaterials.front;
                case Redirector.Direction.Back:
                    return activeMaterials.back;
                case Redirector.Direction.Left:
                    return activeMaterials.left;
                case Redirector.Direction.Right:
                    return activeMaterials.right;
                default:
                    return null;
            }
        }
    }
}
