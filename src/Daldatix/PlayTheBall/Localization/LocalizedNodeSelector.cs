/*
 * Shows only the nodes bound to the current language and hides the rest, on Awake and again
 * whenever the language changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Daldatix.PlayTheBall.Localization
{
    public class LocalizedNodeSelector : MonoBehaviour
    {
        [System.Serializable]
        public struct LocalizedNode
        {
            public Language language;
            public Transform transform;
        }

        [Tooltip("与语言绑定的节点列表。")]
        public List<LocalizedNode> nodes;

        void Awake()
        {
            var manager = LanguageManager.instance;
            manager.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(manager.currentLanguage);
        }

        private void OnDestroy()
        {
            LanguageManager.instance.OnLanguageChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged(Language language)
        {
            foreach (var item in nodes)
            {
                // Each node is switched on or off every time, so changing language hides the
                // previous language's nodes. A transform listed under two languages ends in the
                // state set by its last entry.
                item.transform.gameObject.SetActive(item.language == language);
            }
        }
    }
}
