/*
 * Plays the accelerator's animation, sound and vibration whenever the parent Accelerator fires
 * onAccelerate.
 */
using Daldatix.PlayTheBall.Vibration;
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class AcceleratorView : MonoBehaviour, IGearLoadedListener
    {

        private Animator _animator;

        /// <summary>
        /// Must run before any acceleration, since it fetches the animator and subscribes; a second
        /// call would subscribe twice.
        /// </summary>
        public void OnGearLoaded() {
            _animator = GetComponent<Animator>();

            Accelerator accelerator = GetComponentInParent<Accelerator>();
            accelerator.onAccelerate.AddListener(OnAccelerate);
        }

        private void OnAccelerate(GameObject gobj) {
            _animator.SetTrigger("Accelerate");

            GameAudios.instance.accelerator_Accelerate.Play();
            VibrationController.instance.Impact();
        }

    }
}
