/*
 * A pickup that, on its first trigger contact with any collider, raises onPickedUp, grants 40
 * credits at its position and destroys itself.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    [System.Serializable]
    public class CollisionEvent : UnityEngine.Events.UnityEvent<Collision> { }

    public class Crystal : MonoBehaviour, ICreditRewardingGear
    {
        public UnityEngine.Events.UnityEvent onPickedUp;

        bool _picked;

        [SerializeField] CreditRewardedEvent _onCreditRewarded;
        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        void OnTriggerEnter(Collider other)
        {
            // Destroy is deferred to the end of the frame, so this flag stops a second trigger in
            // the same frame from paying again.
            if (_picked) { return; }

            onPickedUp.Invoke();
            onCreditRewarded.Invoke(new CreditRewardedEventArgs { credits = 40, position = transform.position });
            Destroy(gameObject);
            _picked = true;
        }
    }
}
