/*
 * Base class for a UI panel that shows and hides through Appear and Disappear Animator triggers.
 * visible makes repeated Show or Hide calls do nothing. Show activates the GameObject before
 * triggering. Hide only triggers; OnDisappeared raises onDisappeared and then deactivates the
 * object. onEnter and onExit are events that carry the view itself.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.UI
{
    [RequireComponent(typeof(Animator))]
    public class BaseUIView : MonoBehaviour
    {
        [System.Serializable]
        public class EnterEvent : UnityEvent<BaseUIView> { }
        [System.Serializable]
        public class ExitEvent : UnityEvent<BaseUIView> { }
        
        public Animator viewAnimator { get; private set; }
        public bool visible { get; private set; }

        public EnterEvent onEnter;
        public ExitEvent onExit;
        public UnityEvent onAppeared;
        public UnityEvent onDisappeared;

        protected virtual void Awake()
        {
            viewAnimator = GetComponent<Animator>();
            // The initial visible state follows whether the component is enabled.
            visible = enabled;
        }

        public virtual void Show()
        {
            if (visible)
                return;

            visible = true;
            // Activated before the trigger, because the Animator of an inactive object does not
            // run.
            gameObject.SetActive(true);
            viewAnimator.SetTrigger("Appear");
        }

        public virtual void Hide()
        {
            if (!visible)
                return;

            visible = false;
            viewAnimator.SetTrigger("Disappear");
        }

        private void OnAppeared()
        {
            onAppeared.Invoke();
        }

        private void OnDisappeared()
        {
            onDisappeared.Invoke();
            // Deactivated only after the listeners run, so they still see an active object.
            gameObject.SetActive(false);
        }
    }
}
