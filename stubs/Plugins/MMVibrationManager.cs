// Stand-in for the haptics plug-in's MMVibrationManager: it records each request.
using System.Collections.Generic;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static readonly List<HapticTypes> requests = new List<HapticTypes>();

        public static void Haptic(HapticTypes type)
        {
            requests.Add(type);
        }
    }
}
