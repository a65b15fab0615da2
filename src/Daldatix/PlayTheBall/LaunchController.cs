/*
 * Runs the launch scene as one coroutine. Start waits until the logo has fully appeared, creates
 * the ApplicationLoader object and triggers the Disappear animation. It then waits for the logo to
 * vanish, opens the main menu, raises onLoaded and destroys its own object. Each wait ends only
 * when its matching method sets the flag.
 */
using System.Collections;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall
{
    /// <summary>
    /// Launch scene의 Controller입니다. Logo 애니메이션을 기다린 뒤 Application을 로드하고 Main menu로 이어갑니다.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class LaunchController : MonoBehaviour
    {
        public UnityEvent onLoaded;

        private Animator _animator;

        private bool _logoAppeared;
        private bool _logoDisappeared;

        private IEnumerator Start()
        {
            _animator = GetComponent<Animator>();

            // waits until logo appears completely
            while (!_logoAppeared)
                yield return null;

            // preload
            new GameObject("[ApplicationLoader]").AddComponent<ApplicationLoader>();

            _animator.SetTrigger("Disappear");

            // waits until logo disappears completely
            while (!_logoDisappeared)
                yield return null;

            UIController.instance.NavigateTo<MainMenuView>();

            onLoaded.Invoke();

            // Destroying the object also ends this coroutine.
            Destroy(gameObject);
        }

        /// <summary>
        /// Start stays in its first wait until this runs.
        /// </summary>
        private void OnLogoAppeared()
        {
            _logoAppeared = true;
        }

        private void OnLogoDisappeared()
        {
            _logoDisappeared = true;
        }
    }
}
