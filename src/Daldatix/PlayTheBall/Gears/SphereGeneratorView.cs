/*
 * Plays the generator's launch animation, sound and vibration. On gear load it caches the Animator
 * and subscribes to the parent SphereGenerator's onSphereEmitted, which fires when the emit
 * starts, before the emitDelay wait.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    // 具体呈现发射器的动作和升起等等效果。
    [RequireComponent(typeof(Animator))]
    public class SphereGeneratorView : MonoBehaviour, IGearLoadedListener
    {
        private Animator _animator;
        
        public void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();

            SphereGenerator generator = GetComponentInParent<SphereGenerator>();
            generator.onSphereEmitted.AddListener(OnSphereEmitted);
        }

        // 当发射了球体后，播放发射器发射动作的动作。
        private void OnSphereEmitted(GameObject sphere)
        {
            _animator.SetTrigger("Emit");

            GameAudios audios = GameAudios.instance;
            audios.launcher_Launch.Play();
            
            Vibration.VibrationController.instance.Impact();
        }
    }
}
