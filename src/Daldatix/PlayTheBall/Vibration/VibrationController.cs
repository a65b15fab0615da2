/*
 * Asks the haptics plug-in for a light impact while vibration is on.
 */
using MoreMountains.NiceVibrations;

namespace Daldatix.PlayTheBall.Vibration
{
    public class VibrationController
    {
        public static readonly VibrationController instance = new VibrationController();

        public bool vibrate { get; set; } = true;

        public void Impact()
        {
            if (vibrate)
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }
    }
}
