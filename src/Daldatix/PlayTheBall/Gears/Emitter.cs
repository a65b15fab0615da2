/*
 * Emitter gear built on BaseEmitter: it supplies the emit pivot and grants 10 credits at its
 * position when an emission starts.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Emitter : BaseEmitter, ICreditRewardingGear
    {
        [Header("Pivot")]
        [Tooltip("发射物体时使用的位置。")] public Transform emitPivot;

        [SerializeField] CreditRewardedEvent _onCreditRewarded;
        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        protected override Transform GetEmitPivot()
        {
            return emitPivot;
        }

        protected override void OnEmitStart()
        {
            base.OnEmitStart();
            onCreditRewarded.Invoke(new CreditRewardedEventArgs { credits = 10, position = transform.position });
            // Dropping the runtime listeners after the first reward means later emissions grant
            // them nothing.
            onCreditRewarded.RemoveAllListeners();
        }
    }
}
