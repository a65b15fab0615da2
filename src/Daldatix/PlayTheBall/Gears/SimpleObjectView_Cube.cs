/*
 * Gives feedback when a cube-shaped scene object is hit. On Awake it subscribes to the parent
 * SimpleObject's collision event, and each hit plays a sound, spawns a spread effect at its
 * transform and a collision effect at the first contact point, then vibrates.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    public class SimpleObjectView_Cube : MonoBehaviour
    {
        private void Awake()
        {
            SimpleObject simpleOjbect = GetComponentInParent<SimpleObject>();
            simpleOjbect.onCollide.AddListener(OnCollide);
        }

        #region Callbacks

        private void OnCollide(Collision collision)
        {
            GameAudios audios = GameAudios.instance;
            audios.simpleObject_Collide.Play();

            EffectManager effectManager = EffectManager.instance;
            effectManager.CreateLongSpreadEffect(transform, -0.5f);
            effectManager.CreateCollisionEffect(collision.contacts[0].point);

            VibrationController.instance.Impact();
        }

        #endregion
    }
}
