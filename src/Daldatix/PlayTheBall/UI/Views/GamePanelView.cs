/*
 * Drives the in-game screen. The extension method hides the current view and switches smoothly to
 * a level; once the game controller reports the start, it navigates to the game panel and
 * unsubscribes. The panel listens for game start and end from Awake. Level names beginning with
 * '$' are background scenes and are ignored; other levels update the label and, for numbers up to
 * 12, fade in a tip prefab. A win shows a success notification wired to restart or continue, a
 * loss restarts the same level, and an abort only removes the tip. Entering the panel turns
 * physics on, and leaving for the pause or tip purchase view turns it off.
 */
using Daldatix.PlayTheBall.Advertisement;
using Daldatix.PlayTheBall.UI.Views.GamePanel;
using Daldatix.PlayTheBall.UI.Widgets;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views {

    public static class GamePanelUIControllerExtensions {

        /// <summary>
        /// 导航到游戏界面并开始游戏。
        /// </summary>
        /// <param name="levelName">要播放的关卡名。</param>
        public static void ExNavigateToGamePanel(this UIController controller,
            string levelName) {

            var gameController = GameController.instance;
            // Declared before it is assigned so the lambda can remove itself; it runs on the next
            // game start only.
            UnityEngine.Events.UnityAction startPlay = null;
            startPlay = () => {
                UIController.instance.NavigateTo<GamePanelView>();
                gameController.onGameStart.RemoveListener(startPlay);
            };

            // Hides the current view without changing currentView or the stack. The later
            // NavigateTo pushes that view, so going back from the game panel returns to it.
            controller.currentView.Hide();
            gameController.onGameStart.AddListener(startPlay);
            gameController.SmoothSwitchGame(levelName);
        }
    }

    public class GamePanelView : BaseUIView {

        [Tooltip("通过当前关卡后等待多长时间再显示通知。")]
        public float successNotifyDelay = 1f;

        private Text _levelName;
        private GameSucceededNotification _notification;
        private uint _prevStars;
        private GameObject _levelTip;

        /// <summary>
        /// 是否在本次显示时显示关卡名及相关按钮动画。
        /// </summary>
        public bool showLevelNameOnce { get; set; }

        protected override void Awake() {
            base.Awake();

            _levelName = transform
                .Find("LevelHint")
                .Find("Name")
                .GetComponent<Text>();
            _notification = transform
                .Find("SucceededNotification")
                .GetComponent<GameSucceededNotification>();

            var controller = GameController.instance;
            // Besides subscribing, OnGameStart is called once directly, so the panel reflects the
            // level loaded when it wakes.
            controller.onGameStart.AddListener(OnGameStart);
            controller.onGameEnd.AddListener(OnGameEnd);
            OnGameStart();

            onEnter.AddListener((lastView) => {
                // Physics runs again whenever the panel becomes current, including on return from
                // the pause or tip views.
                Physics.autoSimulation = true;
                // Coming from the main menu or the level selector arms the one-time level-name
                // animation for the next Show.
                if (lastView is MainMenuView || lastView is LevelSelectorView) {
                    showLevelNameOnce = true;
                }
            });
            onExit.AddListener((targetView) => {
                // Only these two targets stop the simulation; any other target leaves it as it is.
                if (targetView is GamePanel.PauseView ||
                    targetView is GamePanel.PurchaseTipView)
                    Physics.autoSimulation = false;
            });
        }

        public override void Show() {
            base.Show();

            // Fires the animation triggers and the start sound once, then clears the flag, so
            // later Show calls, such as after closing pause, skip them.
            if (showLevelNameOnce) {
                viewAnimator.SetTrigger("ShowLevelName");
                viewAnimator.SetTrigger("ShowButtons");
                showLevelNameOnce = false;
                GameAudios.instance.level_Start.Play();
            }
        }

        private void OnGameStart() {
            var controller = GameController.instance;
            if (controller.levelName[0] == '$') // 背景动画。
                return;

            _levelName.text = controller.friendlyLevelName;
            // The best star count before this attempt, kept so ShowNotification can tell how many
            // stars are new.
            _prevStars = LevelManager.instance.GetInfo(controller.levelName).stars;

            // The level name is parsed as a number. Numbers up to 12 load a tip prefab named after
            // that number from Resources; for example, level 3 loads LevelTips/3.
            int level = int.Parse(GameController.instance.levelName);
            if (level <= 12) {
                var tipPrefab = Resources.Load<GameObject>("LevelTips/" + level);
                _levelTip = Instantiate(tipPrefab, transform);
                // Placed first among the panel's children, so the panel's other elements draw over
                // it.
                _levelTip.transform.SetAsFirstSibling();

                // Fades from the prefab's current alpha to 1 over 0.3 seconds, running on the UI
                // controller.
                UIController.StartUICoroutine(
                    FadeCanvasGroup(_levelTip.GetComponent<CanvasGroup>(), 1f, 0.3f));
            }
        }

        /// <summary>
        /// Moves alpha linearly from its start value to target over time seconds, one step per
        /// frame, then sets the exact target and calls onFinished. Example: from 0 to 1 over 0.3 s,
        /// alpha is 0.5 at 0.15 s. With time 0 the loop is skipped and the target is applied at
        /// once.
        /// </summary>
        private IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup, float target, float time, System.Action onFinished = null) {
            float initial = canvasGroup.alpha;
            float delta = target - initial;

            float timer = 0;

            while (timer < time) {
                canvasGroup.alpha = initial + delta * timer / time;
                timer += Time.deltaTime;
                yield return null;
            }

            // The last loop step ends short of target, so the exact value is set here.
            canvasGroup.alpha = target;

            onFinished?.Invoke();
        }

        private void OnGameEnd(GameResult result) {
            var controller = GameController.instance;
            if (controller.levelName[0] == '$') // 背景动画。
                return;

            if(_levelTip != null) {
                // The field is cleared before the fade so a new level's tip can be assigned while
                // the old one fades out and is destroyed.
                var tip = _levelTip;
                _levelTip = null;
                UIController.StartUICoroutine(
                    FadeCanvasGroup(tip.GetComponent<CanvasGroup>(), 0, 0.3f, () => {
                        Destroy(tip);
                    }));
            }

            // An aborted game stops here, after the tip is removed, with no sound and no
            // notification.
            if (result.aborted)
                return;

            if (result.success) {
                GameAudios.instance.level_Succeeded.Play();
                StartCoroutine(ShowNotification(result));
            }
            else {
                // The name is saved, the map destroyed, and the same level started again at once.
                var levelName = controller.levelName;
                controller.DestroyMap();
                GameAudios.instance.level_Failed.Play();
                controller.StartGame(levelName);
            }
        }

        public void PlayTipPath() {
            // Plays the hint path at once if it is already bought. Otherwise it opens the purchase
            // view and tries again once this panel is current.
            if (!TryPlayTipPath())
                UIController.StartUICoroutine(PurchaseTipPath());
        }

        private IEnumerator PurchaseTipPath() {
            var gameController = GameController.instance;
            var uiController = UIController.instance;

            uiController.NavigateTo<GamePanel.PurchaseTipView>();
            while (uiController.currentView != this)
                yield return null;

            // The result is ignored; if the player leaves without buying, nothing plays.
            TryPlayTipPath();
        }

        private bool TryPlayTipPath() {
            if (!LevelManager.instance.GetInfo(GameController.instance.levelName).
                tipPathPurchased)
                return false;

            var gameController = GameController.instance;
            // The panel stays hidden and input is off while the path plays; the completion
            // callback shows the panel and restores input.
            Hide();

            // With no birth point, the level is aborted, destroyed and started fresh before the
            // path plays.
            if (gameController.birthPointSphere == null) {
                var levelName = gameController.levelName;
                gameController.AbortGame();
                gameController.DestroyMap();
                gameController.StartGame(levelName);
            }

            gameController.interactable = false;
            gameController.PlayTipPath(() => {
                Show();
                gameController.interactable = true;
            });

            return true;
        }

        public void AbortGame() {
            var controller = GameController.instance;
            // Acts only when a map exists. The game is aborted only while it is still playing, and
            // then the map sinks and is destroyed.
            if (controller.map != null) {
                if (controller.playing)
                    controller.AbortGame();
                controller.SinkAndDestroyMap();
            }
        }

        public void RestartGame() {
            Hide();
            // Set so the level-name animation plays again when the reloaded level is shown.
            showLevelNameOnce = true;

            var controller = GameController.instance;
            var levelName = controller.levelName;

            controller.AbortGame();
            // The level restarts inside the callback, once the sinking map is gone; the new map is
            // then raised and the panel shown.
            controller.SinkAndDestroyMap(() => {
                controller.StartGame(levelName);
                controller.ElevateMap();
                Show();
            });
        }

        private IEnumerator ShowNotification(GameResult result) {
            var controller = GameController.instance;

            // Buttons are hidden first, then the notification waits successNotifyDelay seconds.
            viewAnimator.SetTrigger("HideButtons");
            yield return new WaitForSeconds(successNotifyDelay);

            // Only stars above the previous best count as new: 3 earned after a best of 1 gives 2,
            // and 1 earned after a best of 2 gives 0. The comparison keeps the unsigned
            // subtraction from wrapping.
            uint newStars = result.stars > _prevStars ? result.stars - _prevStars : 0;
            var level = GameController.instance.levelName;
            // The last argument is true for level numbers up to 12, the same range that gets tip
            // prefabs.
            _notification.Show(_levelName.text, result.stars, newStars,
                result.credits, true, int.Parse(level) <= 12);

            // Listeners are cleared first because the same notification is reused for every win
            // and would otherwise collect handlers.
            _notification.onRestartLevel.RemoveAllListeners();
            _notification.onRestartLevel.AddListener(() => {
                RestartGame();
            });

            _notification.onNextLevel.RemoveAllListeners();
            // With a next level, the map sinks and that level starts in place. Without one, the
            // player goes back to the main menu with the level selector opened over it on the
            // navigation stack.
            if (result.nextLevel != null) {
                _notification.onNextLevel.AddListener(() => {
                    Hide();
                    showLevelNameOnce = true;
                    controller.SinkAndDestroyMap(() => {
                        controller.StartGame(result.nextLevel);
                        controller.ElevateMap();
                        Show();
                        viewAnimator.SetTrigger("ShowLevelName");
                        viewAnimator.SetTrigger("ShowButtons");
                    });
                });
            }
            else {
                _notification.onNextLevel.AddListener(() => {
                    controller.SinkAndDestroyMap();
                    UIController.instance.BackToMainView();
                    UIController.instance.NavigateTo<LevelSelectorView>();
                });
            }
        }
    }
}
