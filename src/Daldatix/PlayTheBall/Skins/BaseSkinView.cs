/*
 * Base class for ball skin visuals, with abstract Show and Hide plus appearance events. Awake
 * finds the owning Sphere among the parents; it is null when there is none.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Skins
{
    public abstract class BaseSkinView : MonoBehaviour
    {
        public UnityEvent onAppeared;
        public UnityEvent onDisappeared;
        public Player.Sphere sphere { get; private set; }

        public abstract void Show();
        public abstract void Hide();

        public void HideAndDestroy()
        {
            // The destroy listener is added before Hide, so it runs when the disappearance
            // finishes and raises onDisappeared.
            enabled = false;
            onDisappeared.AddListener(() => Destroy(gameObject));
            Hide();
        }

        public virtual void InitializeAsShowpiece() { }

        protected virtual void Awake()
        {
            sphere = GetComponentInParent<Player.Sphere>();
        }
    }
}
