/*
 * Appends points to a shared path list as a ball hits things. On each collision with anything not
 * tagged Ground it adds the ball's position. On a redirecting gear's trigger it adds the gear's
 * entry point. When a portal or gear reports one, it also adds the position the ball is sent out
 * from.
 */
using System.Collections.Generic;
using UnityEngine;
using Daldatix.PlayTheBall.Gears;

namespace Daldatix.PlayTheBall.LevelCreator.Play
{
    public class PathRecorder : MonoBehaviour
    {
        /// <summary>
        /// Must be set before the first collision or trigger; PathRecordToggle assigns it right
        /// after adding the component.
        /// </summary>
        public List<Vector3> path { get; set; }

        private Rigidbody _rigidbody;

        private void Awake()
        {
            // GetComponentInParent also checks this object, so the Rigidbody may be on the ball
            // itself or on an ancestor.
            _rigidbody = GetComponentInParent<Rigidbody>();
        }

        private void OnCollisionEnter(Collision collision)
        {
            var other = collision.gameObject;
            if (other.tag == "Ground")
                return;
            path.Add(transform.position);

            var portal = other.GetComponent<Portal>();
            if (portal)
            {
                // Portal.Redirect is given the ball's position and velocity; a null result adds no
                // exit point.
                var result = portal.Redirect(transform.position, _rigidbody.velocity);
                if (result.HasValue)
                {
                    path.Add(result.Value.position);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            var gear = other.GetComponent<IRedirectingGear>();
            // SphereGenerator is skipped even though it implements IRedirectingGear. Trigger gears
            // are recorded at their own centre rather than at the ball's position. Example: a gear
            // at (2, 0, 5) adds (2, 0.5, 5), then adds the exit position if Redirect returns one.
            if (gear != null && !(gear is SphereGenerator))
            {
                var pos = other.transform.position;
                // 防止指到地面。
                pos.y += .5f;
                path.Add(pos);
                var result = gear.Redirect(pos, _rigidbody.velocity);
                if (result.HasValue)
                {
                    path.Add(result.Value.position);
                }
            }
        }
    }
}
