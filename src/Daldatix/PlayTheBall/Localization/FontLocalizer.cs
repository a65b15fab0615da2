/*
 * Keeps a Text's font set to the current language's standard font and adjusts its size per
 * language, applying both again on every language change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.Localization
{
    [RequireComponent(typeof(Text))]
    public class FontLocalizer : MonoBehaviour
    {
        [System.Serializable]
        public class CustomizedSize
        {
            public Language language;
            public int size;
        }

        [Tooltip("针对特定语言设定的字体大小。")]
        public List<CustomizedSize> customizedSizes;

        private Text _text;
        private int _originalSize;

        void Awake()
        {
            _text = GetComponent<Text>();
            // The inspector size is saved before any language is applied, so it can be restored
            // for languages that have no custom size.
            _originalSize = _text.fontSize;

            var manager = LanguageManager.instance;
            manager.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(manager.currentLanguage);
        }

        void OnDestroy()
        {
            LanguageManager.instance.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// All matching entries are applied, so when one language is listed twice the later size
        /// wins. Example: with only English set to 20 and an original size of 14, English gives 20
        /// and SimplifiedChinese gives 14.
        /// </summary>
        void OnLanguageChanged(Language language)
        {
            _text.font = LanguageManager.instance.standardFont;

            bool found = false;
            foreach (var item in customizedSizes)
            {
                if (item.language == language)
                {
                    _text.fontSize = item.size;
                    found = true;
                }
            }

            if (!found)
            {
                _text.fontSize = _originalSize;
            }
        }
    }
}
