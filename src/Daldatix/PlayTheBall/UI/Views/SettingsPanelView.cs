/*
 * Settings panel whose two toggles read their start state from the settings and write back on
 * change, plus buttons that open external pages and set the language. Turning sound back on plays
 * a click, and turning vibration on plays an impact, as feedback. The social profile button first
 * tries an app link and waits one second. If the application paused in that time, the app is taken
 * to have opened and nothing more happens; otherwise the web page opens.
 */
using Daldatix.PlayTheBall.Localization;
using Daldatix.PlayTheBall.Vibration;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views {

    public class SettingsPanelView : BaseUIView, IBackgroundView {

        public Color backgroundColor { get; } = new Color(0.74509805f, 0.74509805f, 0.74509805f, 0.3019608f);

        private Coroutine _openFacebookCoroutine;

        /// <summary>
        /// Raised from OnApplicationPause when the application pauses; only DoOpenFacebook
        /// subscribes, and only while it waits.
        /// </summary>
        event System.Action _onApplicationPause;

        private void OnApplicationPause(bool pause) {
            if (pause) {
                _onApplicationPause?.Invoke();
            }
        }

        protected override void Awake() {
            base.Awake();

            var muteToggle = transform.Find("MuteToggle").GetComponent<Toggle>();
            muteToggle.isOn = Settings.instance.mute;
            muteToggle.onValueChanged.AddListener((value) => {
                Settings.instance.mute = value;
                // The click plays only when unmuting, so it can be heard.
                if (!value)
                    GameAudios.instance.button_Click.Play();
            });

            var vibrationToggle = transform.Find("VibrationToggle").GetComponent<Toggle>();
            vibrationToggle.isOn = Settings.instance.vibrate;
            vibrationToggle.onValueChanged.AddListener((value) => {
                Settings.instance.vibrate = value;
                // The impact fires only when vibration is switched on.
                if (value)
                    VibrationController.instance.Impact();
            });
        }

        public void OpenMarketPage() {
            Application.OpenURL("https://www.taptap.com/app/000000/review");
        }

        public void OpenMoreGamesPage() {
            Application.OpenURL("https://www.taptap.com/developer/00000");
        }

        public void OpenWeiboPage() {
            Application.OpenURL("https://weibo.com/0000000000");
        }

        public void OpenFacebookPage() {
            // A second tap while the check is still pending is ignored; the field is cleared when
            // the coroutine finishes.
            if (_openFacebookCoroutine != null)
                return;

            _openFacebookCoroutine = StartCoroutine(DoOpenFacebook());
        }

        private IEnumerator DoOpenFacebook() {
            bool paused = false;
            System.Action callback = null;
            // The callback removes itself on first use, so later pauses do not touch this run's
            // flag.
            callback = () => {
                paused = true;
                _onApplicationPause -= callback;
            };

            _onApplicationPause += callback;
            Application.OpenURL("fb://profile/0000000000000000");

            // One second is the window in which the app link must send the application to the
            // background.
            yield return new WaitForSeconds(1);
            
            if (!paused) {
                Application.OpenURL("https://www.facebook.com/Sample-Page-0000000000000000/");
            }

            _openFacebookCoroutine = null;
        }

        public void OpenOfficialWebsite() {
            Application.OpenURL("http://www.gamemaker.example");
        }

        public void OpenPrivacyPolicyPage() {
            Application.OpenURL("http://www.gamemaker.example/privacy.html");
        }

        public void SetLanguage(int language) {
            // The int comes from a UI event and is cast straight to Language, so it must match
            // that enum's values.
            LanguageManager.instance.currentLanguage = (Language)language;
        }
    }
}
