/*
 * Modal yes/no box run as a coroutine. A caller starts Show, yields on it until a button is
 * clicked, and then reads the answer from the MessageBoxResult it passed in.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Widgets
{
    /// <summary>
    /// Filled in by Show when it finishes. An iterator method cannot use out parameters, so the
    /// answer comes back through this object.
    /// </summary>
    public class MessageBoxResult
    {
        public bool confirmed { get; set; }
    }

    public class MessageBoxController : MonoBehaviour
    {
        private Text _text;

        private Action _onConfirmed;
        private Action _onCancelled;

        void Awake()
        {
            var panel = transform.Find("Panel");
            _text = panel.Find("Text").GetComponent<Text>();

            var confirmButton = panel.Find("Confirm").GetComponent<Button>();
            var cancelButton = panel.Find("Cancel").GetComponent<Button>();

            confirmButton.onClick.AddListener(() =>
            {
                _onConfirmed();
            });

            cancelButton.onClick.AddListener(() =>
            {
                _onCancelled();
            });
        }

        /// <summary>
        /// Activating the object first also lets Awake run on first use if the box starts inactive,
        /// so _text is set before it is read. The loop polls once per frame until a button callback
        /// sets confirmed; after that the callbacks are cleared and the box is hidden.
        /// </summary>
        public IEnumerator Show(string message, MessageBoxResult result)
        {
            gameObject.SetActive(true);

            _text.text = message;
            bool? confirmed = null;
            _onConfirmed = () => { confirmed = true; };
            _onCancelled = () => { confirmed = false; };
            while (!confirmed.HasValue)
            {
                yield return null;
            }
            _onConfirmed = null;
            _onCancelled = null;
            
            result.confirmed = confirmed.Value;
            
            gameObject.SetActive(false);
        }
    }
}
