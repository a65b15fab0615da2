/*
 * Goal gear: the first Player-tagged object that collides with it is reported through
 * onSphereArrived, then frozen and destroyed, and later hits are ignored.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Destination : MonoBehaviour, IRedirectingGear
    {
        [System.Serializable]
        public class SphereArrivedEvent : UnityEngine.Events.UnityEvent<GameObject> { }

        public SphereArrivedEvent onSphereArrived;

        bool _arrived;

        void OnCollisionEnter(Collision collision)
        {
            GameObject target = collision.gameObject;
            if (_arrived || target.tag != "Player") { return; }

            _arrived = true;
            onSphereArrived.Invoke(target);

            // Listeners run first and receive the object before it is made kinematic and queued
            // for destruction.
            collision.rigidbody.isKinematic = true;
            Destroy(target);
        }

        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            return null;
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
