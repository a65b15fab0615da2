/*
 * Pause panel that refreshes two labels each time it is shown. The first gets the current level's
 * display name, and the second gets the localized "credits" text followed by a colon and the
 * current credit count. Both labels are found by child name in Awake, so they must exist before
 * Show runs.
 */
using Daldatix.PlayTheBall.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views.GamePanel {

    public class PauseView : BaseUIView, IBackgroundView {
        public Color backgroundColor { get; } = new Color(0.5294118f, 0.5294118f, 0.5294118f, 0.6875f);

        private Text _levelLabel;
        private Text _creditsLabel;

        protected override void Awake() {
            base.Awake();

            _levelLabel = transform.Find("LevelLabel").GetComponent<Text>();
            _creditsLabel = transform.Find("CreditsLabel").GetComponent<Text>();
        }

        public override void Show() {
            base.Show();

            var controller = GameController.instance;
            var languageManager = LanguageManager.instance;

            _levelLabel.text = controller.friendlyLevelName;
            _creditsLabel.text = languageManager.GetText("credits") + ": " + controller.credits;
        }
    }
}
