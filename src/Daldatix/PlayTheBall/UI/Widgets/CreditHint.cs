/*
 * Shows a "+N" credit label by triggering Appear; when OnAppeared runs, it raises onAppeared and
 * triggers Disappear, and OnDisappeared then raises onDisappeared.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Widgets {

    [RequireComponent(typeof(Animator))]
    public class CreditHint : MonoBehaviour {
        public UnityEvent onAppeared;
        public UnityEvent onDisappeared;

        public void Show(uint credits) {
            GetComponentInChildren<Text>().text = "+" + credits;
            GetComponent<Animator>().SetTrigger("Appear");
        }

        private void OnAppeared() {
            onAppeared.Invoke();
            GetComponent<Animator>().SetTrigger("Disappear");
        }

        private void OnDisappeared() {
            onDisappeared.Invoke();
        }
    }
}
