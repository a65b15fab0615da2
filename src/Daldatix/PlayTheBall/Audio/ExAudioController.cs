/*
 * Silences or restores all of the game's sound.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Audio
{
    public class ExAudioController
    {
        public static readonly ExAudioController instance = new ExAudioController();

        private bool _mute;

        public bool mute
        {
            get { return _mute; }
            set
            {
                _mute = value;
                // Unmuting always sets volume 1, whatever the listener volume was before muting.
                AudioListener.volume = value ? 0f : 1f;
            }
        }
    }
}
