/*
 * Base for pooled effects: finishing invokes the listeners once, then drops them so a reused
 * instance starts with none.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Effects
{
    public class EffectController : MonoBehaviour
    {

        public UnityEvent onFinished;

        protected void OnEffectFinished() {
            onFinished.Invoke();
            onFinished.RemoveAllListeners();
        }

    }
}
