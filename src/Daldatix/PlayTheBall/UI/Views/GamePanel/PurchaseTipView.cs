/*
 * Lets the player unlock the hint path of the running level, either with crystals or by watching a
 * reward ad. Paying with crystals subtracts tipPathPrice and marks the path purchased in the level
 * manager. When crystals are short, a coroutine asks for confirmation, sends the player to the
 * crystal purchase panel and waits until this view is current again. It repeats until the payment
 * succeeds or the player declines. Success by either route returns to the previous view.
 */
using Daldatix.PlayTheBall.Advertisement;
using Daldatix.PlayTheBall.LevelCreator.Widgets;
using Daldatix.PlayTheBall.Localization;
using Daldatix.PlayTheBall.UI.Widgets;
using System.Collections;
using UnityEngine;
using MessageBox = Daldatix.PlayTheBall.LevelCreator.Widgets.MessageBoxController;

namespace Daldatix.PlayTheBall.UI.Views.GamePanel {

    public class PurchaseTipView : BaseUIView, IBackgroundView {
        [Tooltip("提示路径的水晶价格。")]
        public uint tipPathPrice;

        public Color backgroundColor { get; } = new Color(0.5294118f, 0.5294118f, 0.5294118f, 0.6875f);

        private MessageBox _addCrystalsConfirmPanel;

        protected override void Awake() {
            base.Awake();

            _addCrystalsConfirmPanel = transform.
                Find("AddCrystalsConfirmPanel").GetComponent<MessageBox>();
        }

        public void GetWithCrystal() {
            if (TryGetWithCrystal()) {
                UIController.instance.BackToLastView();
            }
            else {
                // Runs on the UI controller, so the loop does not depend on this view's object
                // staying active while the purchase panel is shown.
                UIController.StartUICoroutine(AddCrystals());
            }
        }

        private IEnumerator AddCrystals() {
            var uiController = UIController.instance;
            var confirmText = LanguageManager.instance.
                GetText("ui/general/confirm-add-crystals");
            var result = new MessageBoxResult();

            do {
                yield return _addCrystalsConfirmPanel.Show(confirmText, result);
                if (!result.confirmed)
                    yield break;

                uiController.NavigateTo<CrystalPurchasePanelView>();
                // Polls once per frame until navigation comes back to this view.
                while (uiController.currentView != this)
                    yield return null;
            } while (!TryGetWithCrystal());

            uiController.BackToLastView();
        }

        private bool TryGetWithCrystal() {
            var player = PlayerManager.instance;
            var level = LevelManager.instance;
            // Example: with 3 crystals and a price of 5, nothing is charged and false is returned.
            if (player.crystals < tipPathPrice)
                return false;

            player.crystals -= tipPathPrice;
            var levelName = GameController.instance.levelName;
            level.PurchaseTipPath(levelName);
            return true;
        }

        public void GetWithAd() {
            string levelName = GameController.instance.levelName;
            AdvertisementController.instance.ShowHintRewardAd(
                levelName,
                (success) => {
                    UIController.instance.BackToLastView();
                }
            );
        }
    }
}
