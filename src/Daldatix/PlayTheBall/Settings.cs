/*
 * Keeps the mute and vibrate options, saved as one JSON entry in PlayerPrefs, and pushes each
 * change to ExAudioController and VibrationController. Load restores the options and applies them
 * to both controllers. If parsing throws, it falls back to sound on and vibration on.
 */
using System;
using UnityEngine;
using Daldatix.PlayTheBall.Audio;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall
{
    public class Settings
    {
        public static readonly Settings instance = new Settings();

        [Serializable]
        struct Data
        {
            public bool mute;
            public bool vibrate;
        }

        private Data _data;
        private const string kDataKey = "Settings";

        public Settings() { }

        public bool mute
        {
            get { return _data.mute; }
            // Unchanged values return early, so neither the controller nor the save is touched.
            set
            {
                if (mute == value) return;
                _data.mute = value;
                ExAudioController.instance.mute = value;
                Save();
            }
        }

        public bool vibrate
        {
            get { return _data.vibrate; }
            set
            {
                if (vibrate == value) return;
                _data.vibrate = value;
                VibrationController.instance.vibrate = value;
                Save();
            }
        }

        public void Load()
        {
            string json = PlayerPrefs.GetString(kDataKey);
            try
            {
                _data = JsonUtility.FromJson<Data>(json);
            }
            catch
            {
                _data = new Data()
                {
                    mute = false,
                    vibrate = true,
                };
                Save();
            }

            // Applied here directly, because the setters skip values already equal to the field.
            ExAudioController.instance.mute = mute;
            VibrationController.instance.vibrate = vibrate;
        }

        public void Save()
        {
            PlayerPrefs.SetString(kDataKey, JsonUtility.ToJson(_data));
        }
    }
}
