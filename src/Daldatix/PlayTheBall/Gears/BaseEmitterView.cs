/*
 * Plays the parent emitter's Activate and Emit animations once OnGearLoaded has hooked it up.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    [RequireComponent(typeof(Animator))]
    public class BaseEmitterView : MonoBehaviour, IGearLoadedListener
    {
        private Animator _animator;

        protected BaseEmitter emitter { get; private set; }

        /// <summary>
        /// Must run before any trigger, because _animator and emitter stay null until then; with no
        /// BaseEmitter on this object or a parent, the next line throws.
        /// </summary>
        public virtual void OnGearLoaded()
        {
            _animator = GetComponent<Animator>();
            emitter = GetComponentInParent<BaseEmitter>();
            // Each call adds the handlers again, so a second call registers them twice.
            emitter.onActivate.AddListener(OnActivate);
            emitter.onEmit.AddListener(OnEmit);
        }

        protected virtual void OnActivate(GameObject target)
        {
            _animator.SetTrigger("Activate");
        }

        protected virtual void OnEmit(GameObject target)
        {
            _animator.SetTrigger("Emit");
        }
    }
}
