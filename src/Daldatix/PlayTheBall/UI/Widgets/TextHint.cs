/*
 * Sets the first child Text, even an inactive one, then activates the hint; Hide only deactivates
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Widgets {

    public class TextHint : MonoBehaviour {

        public void Show(string text) {
            GetComponentInChildren<Text>(true).text = text;
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
