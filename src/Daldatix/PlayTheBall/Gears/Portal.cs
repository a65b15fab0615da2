/*
 * Portals pair by colour: a Player-tagged ball hitting one comes out of the other with its
 * direction and speed unchanged.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Portal : MonoBehaviour, IRedirectingGear
    {
        [Tooltip("颜色相同的两个传送门相互连通。")]
        public string color;

        [Tooltip("球体离开时与对应传送门中心的距离。")]
        public float exitDistance = 1.1f;

        public GearEvent onEnter;
        public GearEvent onExit;

        /// <summary>
        /// Scans every Portal in the scene on each call, and the partner must share both colour and
        /// parent transform, so portals under different parents never pair; with three of one
        /// colour, the first other one found is chosen.
        /// </summary>
        private Portal FindPartner()
        {
            foreach (Portal portal in FindObjectsOfType<Portal>())
            {
                if (portal != this && portal.color == color && portal.transform.parent == transform.parent)
                    return portal;
            }
            return null;
        }

        private void OnCollisionEnter(Collision collision)
        {
            GameObject sphere = collision.gameObject;
            if (sphere.tag != "Player")
                return;

            Portal partner = FindPartner();
            // Without a partner, the ball collides normally and no event fires.
            if (partner == null)
                return;

            onEnter.Invoke(sphere);
            sphere.transform.position = partner.Exit(sphere.transform.position, collision.rigidbody.velocity);
            partner.onExit.Invoke(sphere);
        }

        // The position just outside this portal where a ball moving along forward comes out.
        private Vector3 Exit(Vector3 hitPosition, Vector3 forward)
        {
            // Example: with the partner at (4, 0, 0), a velocity of (0, 0, -5) and exitDistance
            // 1.1, the exit is (4, hit y, -1.1), because only the direction of travel counts, not
            // where the ball struck.
            Vector3 position = transform.position + forward.normalized * exitDistance;
            position.y = hitPosition.y;
            return position;
        }

        /// <summary>
        /// Predicts the same exit as a real collision; with no partner it returns null, which ends
        /// the predicted track.
        /// </summary>
        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            Portal partner = FindPartner();
            if (partner == null)
                return null;
            return new RedirectResult(partner.Exit(hitPosition, hitDirection), hitDirection);
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
