/*
 * Plays short spread, long spread and collision effects from three pools, and exposes itself as a
 * static instance. Each create call goes through CreateEffect. CreateEffect refuses once
 * effectCount reaches maximumEffectCount. Otherwise it allocates from the pool and hooks the
 * effect's finish event to return the effect and lower the count. Callers must handle a null
 * result when the cap is hit.
 */
using Daldatix.PlayTheBall.Infrastructures;
using UnityEngine;

namespace Daldatix.PlayTheBall.Effects
{
    public class EffectManager : MonoBehaviour
    {

        public static EffectManager instance { get; private set; }

        public GameObject shortSpreadEffectPrefab;

        public GameObject longSpreadEffectPrefab;

        public GameObject collisionEffectPrefab;

        private GameObjectPool _shortSpreadEffectPool;

        private GameObjectPool _longSpreadEffectPool;

        private GameObjectPool _collisionEffectPool;

        public int maximumEffectCount = 30;

        public int effectCount { get; private set; }

        private void Awake() {
            instance = this;

            // Each pool is warmed with ten instances; the prefabs must carry an EffectController,
            // which CreateEffect looks up.
            _shortSpreadEffectPool = new GameObjectPool(shortSpreadEffectPrefab);
            _shortSpreadEffectPool.Preallocate(10);

            _longSpreadEffectPool = new GameObjectPool(longSpreadEffectPrefab);
            _longSpreadEffectPool.Preallocate(10);

            _collisionEffectPool = new GameObjectPool(collisionEffectPrefab);
            _collisionEffectPool.Preallocate(10);
        }

        public GameObject CreateShortSpreadEffect(Transform reference, float heightOffset = 0f) {
            GameObject effect = CreateEffect(_shortSpreadEffectPool);
            if (effect == null) {
                return null;
            }
            SetSpreadEffectTransform(effect, reference, heightOffset + 0.01f);
            return effect;
        }

        public GameObject CreateLongSpreadEffect(Transform reference, float heightOffset = 0f) {
            GameObject effect = CreateEffect(_longSpreadEffectPool);
            if (effect == null) {
                return null;
            }
            SetSpreadEffectTransform(effect, reference, heightOffset + 0.01f);
            return effect;
        }

        private void SetSpreadEffectTransform(GameObject effect, Transform reference, float heightOffset) {
            // Places the effect just above the reference and lays it flat with x at 90. Its z turn
            // mirrors the reference's yaw, so a yaw of 30 gives Euler(90, 0, 150).
            effect.transform.SetPositionAndRotation(reference.position + new Vector3(0f, heightOffset, 0f),
                Quaternion.Euler(90f, 0f, 180f - reference.eulerAngles.y));
        }

        public GameObject CreateCollisionEffect(Vector3 position) {
            GameObject effect = CreateEffect(_collisionEffectPool);
            if (effect == null) {
                return null;
            }
            effect.transform.position = position;
            return effect;
        }

        private GameObject CreateEffect(GameObjectPool pool) {
            if (effectCount >= maximumEffectCount) {
                return null;
            }

            GameObject effect = pool.Allocate();
            // The listener captures its own pool and instance, so the right pool gets the effect
            // back. EffectController clears listeners after firing, so each allocation releases
            // and decrements at most once.
            effect.GetComponent<EffectController>().onFinished.AddListener(() => { pool.Release(effect); effectCount--; });
            effectCount++;
            return effect;
        }

    }
}
