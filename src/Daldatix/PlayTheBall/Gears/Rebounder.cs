/*
 * Bouncer that scales the velocity of Player-tagged bodies hitting it, raises onRebound and grants
 * 10 credits.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Rebounder : MonoBehaviour, ICreditRewardingGear
    {
        public CollisionEvent onRebound;

        [Tooltip("撞击反弹器的球体的速度将乘上该因数，1 代表不损失任何速度。")]
        public float velocityMultiplier = 1;

        [SerializeField] CreditRewardedEvent _onCreditRewarded;
        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.tag != "Player") { return; }

            // Scales the whole velocity vector: with velocityMultiplier 1.5, a body at 8 units per
            // second leaves at 12, and 1 keeps its speed.
            collision.rigidbody.velocity *= velocityMultiplier;
            onRebound.Invoke(collision);
            onCreditRewarded.Invoke(new CreditRewardedEventArgs { credits = 10, position = transform.position });
            // Runtime listeners get credits only from the first rebound.
            onCreditRewarded.RemoveAllListeners();
        }
    }
}
