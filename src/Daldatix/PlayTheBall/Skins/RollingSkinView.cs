/*
 * Rotates the skin as if it rolled along its movement between physics steps. Rolling turns on when
 * the sphere launches and off when it stops, and is off for showpieces.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Skins
{
    public class RollingSkinView : SimpleSkinView
    {
        [Tooltip("旋转系数。")]
        public float factor = 1f;
        public bool enableRolling { get; set; } = true;
        private Vector3 _prevPosition;

        protected virtual void Start()
        {
            _prevPosition = transform.position;

            if (sphere)
            {
                sphere.onLaunched.AddListener(() => enableRolling = true);

                sphere.onStopped.AddListener(() =>
                {
                    // Restores the same 45° yaw that SimpleSkinView sets on Awake.
                    transform.rotation = Quaternion.Euler(0, 45, 0);
                    enableRolling = false;
                });
            }
        }

        public override void InitializeAsShowpiece()
        {
            base.InitializeAsShowpiece();
            enableRolling = false;
        }

        private void FixedUpdate()
        {
            // _prevPosition is not updated while rolling is off. The first step after re-enabling
            // therefore rolls over the whole displacement since then.
            if (!enableRolling || transform.position == _prevPosition)
                return;

            var movement = transform.position - _prevPosition;
            // The axis is horizontal and perpendicular to the movement. Example: movement (1,0,0)
            // gives axis (0,0,-1) and factor × 57.3 degrees, the roll of a unit-radius ball over
            // one unit.
            var rot_axis = new Vector3(movement.z, 0, -movement.x);
            transform.Rotate(rot_axis, factor * movement.magnitude * Mathf.Rad2Deg, Space.World);
            _prevPosition = transform.position;
        }
    }
}
