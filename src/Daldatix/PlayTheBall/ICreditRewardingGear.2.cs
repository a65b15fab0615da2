/*
 * A gear that exposes onCreditRewarded for listeners to its credit rewards.
 */
namespace Daldatix.PlayTheBall
{
    public interface ICreditRewardingGear : IGear
    {
        CreditRewardedEvent onCreditRewarded { get; }
    }
}
