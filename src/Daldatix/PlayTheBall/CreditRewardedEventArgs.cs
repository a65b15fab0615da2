/*
 * Payload for a credit reward: the credits given and a position.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public struct CreditRewardedEventArgs
    {
        public uint credits;
        public Vector3 position;
    }
}
