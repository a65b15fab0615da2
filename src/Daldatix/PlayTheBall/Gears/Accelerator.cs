/*
 * Speeds up a Player-tagged rigidbody entering its trigger, then raises the accelerate event and a
 * ten-credit reward at the pad's position.
 */
using Daldatix.PlayTheBall.Vibration;
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Accelerator : MonoBehaviour, IFlatGear, ICreditRewardingGear
    {

        public GearEvent onAccelerate;

        [Tooltip("加速物体时使用的冲击力大小。")]
        public float impulse = 40f;

        [SerializeField]
        private CreditRewardedEvent _onCreditRewarded;

        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        private void OnTriggerEnter(Collider other) {
            if (other.gameObject.tag != "Player") return;

            Rigidbody rb = other.GetComponent<Rigidbody>();
            if (rb == null) return;
            // Adds impulse divided by mass along the current direction: impulse 40 on mass 2 adds
            // 20 to speed, and a stationary body gets nothing.
            rb.velocity += rb.velocity.normalized * impulse / rb.mass;
            onAccelerate.Invoke(rb.gameObject);
            onCreditRewarded.Invoke(new CreditRewardedEventArgs {
                credits = 10U,
                position = this.transform.position
            });
            // Reward listeners are dropped after firing, so later passes award nothing until they
            // are registered again.
            onCreditRewarded.RemoveAllListeners();
        }

    }
}
