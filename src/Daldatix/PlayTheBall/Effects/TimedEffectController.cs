/*
 * Finishes an effect once it has been enabled for longer than time seconds. The timer restarts on
 * each enable, so reused pooled instances run their full length.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Effects
{
    public class TimedEffectController : EffectController
    {

        public float time;

        private float _timer;

        private void OnEnable() {
            _timer = 0f;
        }

        private void Update() {
            _timer += Time.deltaTime;
            if (_timer > time) {
                OnEffectFinished();
                _timer = 0f;
            }
        }

    }
}
