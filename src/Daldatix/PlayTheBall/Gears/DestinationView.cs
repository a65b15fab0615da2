/*
 * Adds arrival feedback for the parent Destination: each time onSphereArrived fires, it creates a
 * short spread effect at this transform and a vibration impact.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Effects;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    public class DestinationView : MonoBehaviour, IGearLoadedListener
    {
        public void OnGearLoaded()
        {
            Destination dest = GetComponentInParent<Destination>();
            dest.onSphereArrived.AddListener((gobj) =>
            {
                EffectManager.instance.CreateShortSpreadEffect(transform, -0.5f);
                VibrationController.instance.Impact();
            });
        }
    }
}
