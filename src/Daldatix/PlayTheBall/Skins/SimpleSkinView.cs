/*
 * An Animator-driven skin. Show and Hide fire the Appear and Disappear triggers, and OnAppeared
 * and OnDisappeared relay to the UnityEvents. When its sphere is destroyed, the skin detaches and
 * hides, then destroys itself, except while the game is quitting.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Skins
{
    public class SimpleSkinView : BaseSkinView
    {
        public bool destroying { get; private set; }
        private Animator _animator;

        protected override void Awake()
        {
            base.Awake();
            _animator = GetComponent<Animator>();

            if (sphere)
                sphere.onDestroyed.AddListener(OnDestroyed);

            // Every skin starts at a fixed 45° yaw and plays its appear animation at once.
            transform.rotation = Quaternion.Euler(0, 45, 0);
            Show();
        }

        public override void Show()
        {
            _animator.SetTrigger("Appear");
        }

        public override void Hide()
        {
            _animator.SetTrigger("Disappear");
        }

        private void OnDestroyed()
        {
            // Skipped while quitting, so no animation or self-destruction runs during shutdown.
            if (GameController.instance.quitting)
                return;

            // Detaching keeps the skin alive when the sphere's object is destroyed, so the
            // disappear animation can finish.
            transform.parent = null;
            HideAndDestroy();
        }

        private void OnAppeared()
        {
            onAppeared.Invoke();
        }

        private void OnDisappeared()
        {
            onDisappeared.Invoke();
        }
    }
}
