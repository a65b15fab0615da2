/*
 * Plays the crystal's pick-up animation and sound once OnGearLoaded has hooked this view to the
 * parent Crystal.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class CrystalView : MonoBehaviour, IGearLoadedListener
    {
        Animator _animator;

        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();
            Crystal crystal = GetComponentInParent<Crystal>();
            crystal.onPickedUp.AddListener(OnPickedUp);
        }

        void OnPickedUp()
        {
            // The crystal destroys its own object right after raising the event, so detaching
            // keeps this view alive to animate; OnPickUpFinished removes it later.
            transform.parent = null;
            _animator.SetTrigger("PickedUp");
            GameAudios.instance.crystal_PickedUp.Play();
        }

        void OnPickUpFinished()
        {
            Destroy(gameObject);
        }
    }
}
