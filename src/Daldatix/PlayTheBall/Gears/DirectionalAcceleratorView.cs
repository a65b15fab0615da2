/*
 * On every onAccelerate of the parent DirectionalAccelerator, it fires the Accelerate animator
 * trigger, plays the booster sound and a vibration impact. OnGearLoaded must have cached the
 * Animator and subscribed first.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class DirectionalAcceleratorView : MonoBehaviour, IGearLoadedListener
    {
        Animator _animator;

        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();
            DirectionalAccelerator accel = GetComponentInParent<DirectionalAccelerator>();
            accel.onAccelerate.AddListener(OnAccelerate);
        }

        void OnAccelerate(GameObject gobj)
        {
            _animator.SetTrigger("Accelerate");
            GameAudios.instance.accelerator_Accelerate.Play();
            VibrationController.instance.Impact();
        }
    }
}
