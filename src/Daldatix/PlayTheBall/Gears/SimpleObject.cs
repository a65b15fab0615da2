/*
 * Forwards collisions with objects tagged "Player" to onCollide so that separate view components
 * can react to them, and ignores all other collisions.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Gears
{
    // 场景物体，不能与球体方块碰撞。
    public class SimpleObject : MonoBehaviour, IGear
    {
        public CollisionEvent onCollide;

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.tag != "Player")
            {
                return;
            }

            onCollide.Invoke(collision);
        }
    }
}
