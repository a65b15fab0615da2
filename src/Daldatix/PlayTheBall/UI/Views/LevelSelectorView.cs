/*
 * Builds the scrollable list of levels and keeps it in step with the level manager. Load must be
 * called first: it finds the content container, creates one item per game level, and subscribes to
 * level updates and star barrier events. An updated level has its item destroyed and rebuilt at
 * the same position. Reaching a star barrier inserts a hint right after the last unlocked level
 * saying how many more stars are needed, and passing the barrier removes it. The hint text is
 * refreshed when the language changes.
 */
using Daldatix.PlayTheBall.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views {
    public class LevelSelectorView : BaseUIView, IBackgroundView {
        public Color backgroundColor { get; } = new Color(0.74509805f, 0.74509805f, 0.74509805f, 0.3019608f);

        [Tooltip("已解锁关卡的选项预制体。")]
        public GameObject unlockedLevelItemPrefab;

        [Tooltip("未解锁关卡的选项预制体。")]
        public GameObject lockedLevelItemPrefab;

        [Tooltip("水晶屏障的预制体。")]
        public GameObject starRequisitePrefab;

        private int _starRequisite;
        private Transform _starRequisiteHint;

        private Transform _content;

        public void Load() {
            _content = transform
                .Find("Levels")
                .Find("Viewport")
                .Find("Content");

            foreach (var levelName in LevelManager.instance.gameLevelNames) {
                var info = LevelManager.instance.GetInfo(levelName);
                CreateLevelItem(levelName, info);
            }

            var levels = LevelManager.instance;
            levels.OnLevelInfoUpdated += OnLevelUpdated;
            levels.OnStarBarrierReached += OnStarBarrierReached;
            levels.OnStarBarrierPassed += OnStarBarrierPassed;
            // If the barrier was already reached before these subscriptions, the hint is created
            // now instead of waiting for the event.
            if (levels.starBarrierReached) {
                OnStarBarrierReached();
            }

            LanguageManager.instance.OnLanguageChanged += (l) => UpdateRequisiteHintText();
        }

        private void OnLevelUpdated(string name, LevelInfo info) {
            // Items are named after their level, so the old item is found by name. Destroy takes
            // effect only at the end of the frame, so the replacement is appended and then moved
            // to the old index explicitly.
            var prev = _content.Find(name);
            int index = prev.GetSiblingIndex();
            Destroy(prev.gameObject);
            var newTransform = CreateLevelItem(name, info);
            newTransform.SetSiblingIndex(index);
        }

        private void OnStarBarrierReached() {
            // An existing hint is reused, so a repeated event only updates the required count and
            // the text.
            if (_starRequisiteHint == null) {
                var prior = _content.Find(LevelManager.instance.lastUnlockedLevel);
                _starRequisiteHint = Instantiate(starRequisitePrefab, _content).transform;
                // Inserted directly after the item of the last unlocked level.
                _starRequisiteHint.SetSiblingIndex(prior.GetSiblingIndex() + 1);
            }
            _starRequisite = LevelManager.instance.starBarrierRequiredStars;
            UpdateRequisiteHintText();
        }

        private void OnStarBarrierPassed() {
            if (_starRequisiteHint != null) {
                Destroy(_starRequisiteHint.gameObject);
                _starRequisiteHint = null;
            }
        }

        private void UpdateRequisiteHintText() {
            if (_starRequisiteHint == null) {
                return;
            }

            var language = LanguageManager.instance;
            // Example: 30 required stars and 27 collected give 3.
            long starCollectionRequisite = _starRequisite - PlayerManager.instance.stars;
            string starRequisiteHintText = language.GetText("ui/level-selector/crystal-requisite")
                .Replace("$(stars)", starCollectionRequisite.ToString());
            // For English, a count of exactly 1 switches to the singular by replacing "Stars" with
            // "Star" in the localized text.
            if (starCollectionRequisite == 1 && language.currentLanguage == Language.English) {
                starRequisiteHintText = starRequisiteHintText.Replace("Stars", "Star");
            }
            _starRequisiteHint.GetComponent<Text>().text = starRequisiteHintText;
        }

        private Transform CreateLevelItem(string levelName, LevelInfo info) {
            Transform result;
            // Locked levels get the plain locked prefab. Unlocked levels show the played or
            // unplayed background depending on whether any credits were earned, plus their star
            // count and a click handler. Both kinds are named after the level and display that
            // name.
            if (!info.unlocked) {
                result = Instantiate(lockedLevelItemPrefab, _content).transform;
            }
            else {
                result = Instantiate(unlockedLevelItemPrefab, _content).transform;
                Image background;
                if (info.credits != 0) {
                    result.Find("Credits").GetComponent<Text>().text = info.credits.ToString();
                    background = result.Find("Background_Played").GetComponent<Image>();
                    background.gameObject.SetActive(true);
                }
                else {
                    background = result.Find("Background_Unplayed").GetComponent<Image>();
                    background.gameObject.SetActive(true);
                }

                var stars = result.Find("Stars").GetComponent<Widgets.Stars>();
                stars.count = info.stars;

                var button = result.GetComponent<Button>();
                // The visible background becomes the button's target graphic, so press tints apply
                // to it.
                button.image = background;
                button.onClick.AddListener(() => {
                    // Each handler captures its own level name, so each button starts its own
                    // level.
                    UIController.instance.ExNavigateToGamePanel(levelName);
                    GameAudios.instance.button_Click.Play();
                });
            }
            result.name = levelName;

            result.Find("Name").GetComponent<Text>().text = levelName;

            return result;
        }
    }
}
