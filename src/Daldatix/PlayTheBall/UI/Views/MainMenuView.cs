/*
 * Main menu that keeps a background scene running behind it and shows the player's total credits.
 * The background level is loaded on every entry unless it is already loaded, and again whenever
 * the player's skin changes. The credits label is filled once in Awake and then follows the player
 * manager's change event. PlayLastLevel starts the last played level through the game panel
 * extension.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views {

    public class MainMenuView : BaseUIView, IBackgroundView {
        /// <summary>
        /// 背景使用的关卡名。
        /// </summary>
        private const string kBackgroundLevelName = "$MainMenu";

        public Color backgroundColor { get; } = new Color(0.74509805f, 0.74509805f, 0.74509805f, 0.3019608f);

        protected override void Awake() {
            base.Awake();

            var controller = GameController.instance;
            var player = PlayerManager.instance;

            player.OnCurrentSkinChanged += (newSkin) => {
                controller.SmoothSwitchGame(kBackgroundLevelName);
            };

            onEnter.AddListener((view) => {
                // Skipped when the background level is already loaded, so re-entering the menu
                // does not reload it.
                if (controller.levelName == kBackgroundLevelName)
                    return;
                controller.SmoothSwitchGame(kBackgroundLevelName);
            });

            var creditsText = transform
                .Find("Credits")
                .Find("Text")
                .GetComponent<Text>();

            creditsText.text = player.totalCredits.ToString();
            player.OnTotalCreditsChanged += (credits) => {
                creditsText.text = credits.ToString();
            };
        }

        private void OnAdsRemoved() {
            transform.
                Find("RemoveAdsButton").
                GetComponent<Button>().
                interactable = false;
        }

        public void PlayLastLevel() {
            var level = LevelManager.instance.lastPlayedLevel;

            UIController.instance.ExNavigateToGamePanel(level);
        }
    }
}
