// Stand-in for the Android native audio plug-in's ANAMusic: no device; it keeps the paused state.
namespace PelviNia.AndroidNativeAudio
{
    public static class ANAMusic
    {
        public static bool paused;

        public static void OnApplicationPause(bool isPaused)
        {
            paused = isPaused;
        }
    }
}
