/*
 * Extends the base emitter view's feedback. Each override runs the base behaviour first, then adds
 * a spread effect on activation and a vibration impact on emission.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class EmitterView : BaseEmitterView
    {
        protected override void OnActivate(GameObject target)
        {
            base.OnActivate(target);
            EffectManager.instance.CreateShortSpreadEffect(transform);
        }

        protected override void OnEmit(GameObject target)
        {
            base.OnEmit(target);
            VibrationController.instance.Impact();
        }
    }
}
