/*
 * Carries a target position and a new forward direction for a sphere as one value.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    /// <summary>
    /// 表示一次改变方向后的数据。
    /// </summary>
    public struct RedirectResult
    {
        /// <summary>
        /// 球体要抵达的位置。
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// 球体的新朝向。
        /// </summary>
        public Vector3 forward;

        /// <summary>
        /// Stores both vectors exactly as given.
        /// </summary>
        public RedirectResult(Vector3 position, Vector3 forward)
        {
            this.position = position;
            this.forward = forward;
        }
    }
}
