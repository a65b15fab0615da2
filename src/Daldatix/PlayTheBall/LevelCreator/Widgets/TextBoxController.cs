/*
 * Modal text-input box run as a coroutine, like the message box. Show displays a prompt, waits
 * frame by frame for Confirm or Cancel, and writes the outcome and the typed text into a
 * TextBoxResult.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Widgets
{
    public class TextBoxResult
    {
        public bool confirmed { get; set; }
        /// <summary>
        /// Set only when confirmed is true; after a cancel it keeps whatever value the object held
        /// before.
        /// </summary>
        public string content { get; set; }
    }

    public class TextBoxController : MonoBehaviour
    {
        private Text _text;
        private InputField _inputField;

        private Action _onConfirmed;
        private Action _onCancelled;

        void Awake()
        {
            var panel = transform.Find("Panel");
            _text = panel.Find("Text").GetComponent<Text>();
            _inputField = panel.Find("InputField").GetComponent<InputField>();
            // Raises the input length cap to int.MaxValue, so entries of any practical length are
            // accepted.
            _inputField.characterLimit = int.MaxValue;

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
        /// SetActive comes first so that Awake, which looks up _text and _inputField, has run
        /// before they are used if the box started inactive.
        /// </summary>
        public IEnumerator Show(string message, TextBoxResult result)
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
            if (result.confirmed)
            {
                result.content = _inputField.text;
            }

            // The field is emptied after its text has been copied, so the next Show starts blank
            // whether this one was confirmed or cancelled.
            _inputField.text = string.Empty;
            gameObject.SetActive(false);
        }
    }
}
