/*
 * Feedback for the parent Rebounder, wired by OnGearLoaded: every rebound fires the Rebound
 * trigger, plays the rebound sound, spawns a short spread effect and vibrates.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    /// <summary>
    /// RequireComponent makes sure an Animator is on this object for the GetComponent call in
    /// OnGearLoaded.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class RebounderView : MonoBehaviour, IGearLoadedListener
    {
        Animator _animator;

        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();
            Rebounder rebounder = GetComponentInParent<Rebounder>();
            rebounder.onRebound.AddListener(OnRebound);
        }

        void OnRebound(Collision collision)
        {
            _animator.SetTrigger("Rebound");
            GameAudios.instance.rebounder_Rebound.Play();

            EffectManager.instance.CreateShortSpreadEffect(transform);
            VibrationController.instance.Impact();
        }
    }
}
