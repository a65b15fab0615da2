/*
 * An emitter that sends the ball toward the chosen side; a tap cycles the side.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Gears
{
    public class Redirector : BaseEmitter
    {
        public enum Direction
        {
            Front,
            Right,
            Back,
            Left,
        }

        [System.Serializable]
        public class DirectionChangedEvent : UnityEvent<Direction> { }

        [Tooltip("发射物体时使用的位置，随方向转动。")]
        public Transform emitPivot;

        [SerializeField]
        private Direction _direction;

        public DirectionChangedEvent onDirectionChanged;

        public Direction direction
        {
            get { return _direction; }
            set
            {
                // Assigning the current value fires no onDirectionChanged.
                if (_direction == value)
                    return;
                _direction = value;
                onDirectionChanged.Invoke(value);
            }
        }

        protected override Transform GetEmitPivot()
        {
            // The rotation is rebuilt from _direction each time the pivot is asked for, so a
            // change made during emitDelay still applies at the emit; Front is 0°, Right 90°, Back
            // 180° and Left 270° about y.
            emitPivot.localRotation = Quaternion.Euler(0, 90f * (int)_direction, 0);
            return emitPivot;
        }
    }
}
