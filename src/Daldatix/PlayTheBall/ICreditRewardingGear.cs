/*
 * A gear that exposes onCreditRewarded for listeners to its credit rewards.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall
{
    /// <summary>
    /// The event detailing <see cref="ICreditRewardingGear.onCreditRewarded"/>.
    /// </summary>
    [Serializable]
    public class CreditRewardedEvent : UnityEvent<CreditRewardedEventArgs>
    {
    }

    /// <summary>
    /// 表示可领取积分的装置。
    /// </summary>
    public interface ICreditRewardingGear : IGear
    {
        /// <summary>
        /// 当领取积分时触发。推荐在领取后就处于不再可领取的状态。
        /// </summary>
        CreditRewardedEvent onCreditRewarded { get; }
    }
}
