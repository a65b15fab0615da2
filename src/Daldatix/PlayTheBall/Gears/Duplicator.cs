/*
 * When a Player-tagged ball hits it, creates a new ball on the opposite side with the same
 * velocity.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Gears
{
    public class Duplicator : MonoBehaviour, IGear
    {
        [System.Serializable]
        public class DuplicateEvent : UnityEvent<GameObject, GameObject> { }

        public CollisionEvent onCollide;
        public DuplicateEvent onDuplicate;

        [Tooltip("新球体与对侧表面的距离。")]
        public float spawnDistance = 0.6f;

        private void OnCollisionEnter(Collision collision)
        {
            GameObject original = collision.gameObject;
            if (original.tag != "Player")
                return;

            onCollide.Invoke(collision);

            // The hit point mirrored through the centre, pushed out so the copy does not touch.
            Vector3 offset = transform.position - collision.contacts[0].point;
            offset.y = 0;
            Vector3 position = transform.position + offset + offset.normalized * spawnDistance;
            position.y = original.transform.position.y;

            GameObject copy = GameController.instance.CreateSphere();
            copy.transform.position = position;
            copy.GetComponent<Rigidbody>().velocity = collision.rigidbody.velocity;
            onDuplicate.Invoke(original, copy);
        }
    }
}
