/*
 * Replaces a Text's content with the current language's string for textKey, on Awake and on each
 * language change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.Localization
{
    [RequireComponent(typeof(Text))]
    public class TextLocalizer : MonoBehaviour
    {
        [Tooltip("文段的键值。")]
        public string textKey;

        private Text _text;

        void Awake()
        {
            _text = GetComponent<Text>();
            var manager = LanguageManager.instance;
            manager.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(manager.currentLanguage);
        }

        void OnDestroy()
        {
            LanguageManager.instance.OnLanguageChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged(Language language)
        {
            // An unknown textKey makes GetText return null, which is assigned as is.
            _text.text = LanguageManager.instance.GetText(textKey);
        }
    }
}
