/*
 * Sets the first child Text to the string LanguageManager returns for the key.
 */
using Daldatix.PlayTheBall.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Widgets {

    public class GearHint : MonoBehaviour {

        public void ShowLocalized(string key) {
            GetComponentInChildren<Text>().text = LanguageManager.instance.GetText(key);
        }
    }
}
