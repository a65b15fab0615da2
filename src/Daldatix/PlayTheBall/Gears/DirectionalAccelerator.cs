/*
 * Booster that pushes Player-tagged rigidbodies entering its trigger along its forward axis,
 * raises onAccelerate and grants credits.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class DirectionalAccelerator : MonoBehaviour, IRedirectingGear, IFlatGear, ICreditRewardingGear
    {
        public GearEvent onAccelerate;

        [Tooltip("加速物体时使用的冲击力大小。")]
        public float impulse = 40;

        [SerializeField] CreditRewardedEvent _onCreditRewarded;
        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag != "Player") { return; }

            Rigidbody rigid = other.GetComponent<Rigidbody>();
            if (rigid == null) { return; }

            // Acts like an impulse: with impulse 40, a body of mass 2 gains 20 along forward,
            // whatever its current speed.
            rigid.velocity += transform.forward * impulse / rigid.mass;
            onAccelerate.Invoke(rigid.gameObject);
            onCreditRewarded.Invoke(new CreditRewardedEventArgs { credits = 10, position = transform.position });
            // Removes the listeners added at runtime, so they get the 10 credits only from the
            // first boost; later boosts still push the body and raise onAccelerate.
            onCreditRewarded.RemoveAllListeners();
        }

        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            return null;
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
