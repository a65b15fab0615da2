/*
 * Catches a Player-tagged ball entering its trigger at the emit pivot, and after emitDelay emits it
 * along the pivot's forward with the speed it came in with.
 */
using System.Collections;
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public abstract class BaseEmitter : MonoBehaviour, IRedirectingGear
    {
        public GearEvent onActivate;
        public GearEvent onEmit;

        [Tooltip("发射延迟。")]
        public float emitDelay = 0.3f;

        private Rigidbody _target;

        protected abstract Transform GetEmitPivot();

        protected virtual void OnEmitStart()
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            if (_target != null || other.gameObject.tag != "Player")
                return;

            _target = other.GetComponent<Rigidbody>();
            StartCoroutine(DoEmit(_target.velocity.magnitude));
        }

        private IEnumerator DoEmit(float speed)
        {
            _target.isKinematic = true;
            _target.transform.position = GetEmitPivot().position;
            onActivate.Invoke(_target.gameObject);

            yield return new WaitForSeconds(emitDelay);

            // The ball is gone if the game ended meanwhile.
            if (_target)
            {
                Transform pivot = GetEmitPivot();
                _target.transform.position = pivot.position;
                OnEmitStart();
                _target.isKinematic = false;
                _target.velocity = pivot.forward * speed;
                onEmit.Invoke(_target.gameObject);
            }
            _target = null;
        }

        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            Transform pivot = GetEmitPivot();
            return new RedirectResult(pivot.position, pivot.forward);
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
