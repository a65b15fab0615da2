/*
 * Fires inspector-configured UnityEvents whose language matches the current one, once on Awake and
 * again on each later language change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Localization
{
    public class LanguageListener : MonoBehaviour
    {
        [System.Serializable]
        public class LanguageEvent
        {
            public Language language;
            public UnityEvent onSet;
        }

        public List<LanguageEvent> events;

        void Awake()
        {
            var manager = LanguageManager.instance;
            manager.OnLanguageChanged += OnLanguageChanged;
            OnLanguageChanged(manager.currentLanguage);
        }

        void OnDestroy()
        {
            // LanguageManager is a static singleton that outlives this component, so the handler
            // is removed here; otherwise it would still be called after this component is
            // destroyed.
            LanguageManager.instance.OnLanguageChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged(Language language)
        {
            // Every entry for the language fires, in list order. Entries for other languages are
            // not notified, and nothing earlier is undone.
            foreach (var item in events)
            {
                if (item.language == language)
                {
                    item.onSet.Invoke();
                }
            }
        }
    }
}
