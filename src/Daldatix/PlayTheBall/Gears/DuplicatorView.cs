/*
 * Feedback for the parent Duplicator, wired in OnGearLoaded. Collisions produce spread and contact
 * effects plus vibration; duplications fire an animation trigger and play the emit sound.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class DuplicatorView : MonoBehaviour, IGearLoadedListener
    {
        Animator _animator;

        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();
            Duplicator duplicator = GetComponentInParent<Duplicator>();
            duplicator.onCollide.AddListener(OnCollide);
            duplicator.onDuplicate.AddListener(OnDuplicate);
        }

        void OnCollide(Collision collision)
        {
            EffectManager.instance.CreateShortSpreadEffect(transform);
            // Uses the first contact point of the collision as the effect position.
            EffectManager.instance.CreateCollisionEffect(collision.contacts[0].point);
            VibrationController.instance.Impact();
        }

        /// <summary>
        /// Both objects from the event are unused, so every duplication gets the same feedback.
        /// </summary>
        void OnDuplicate(GameObject gobj, GameObject newGObj)
        {
            _animator.SetTrigger("Duplicate");
            GameAudios.instance.duplicator_Emit.Play();
        }
    }
}
