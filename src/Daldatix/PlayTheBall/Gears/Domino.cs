/*
 * A domino piece that grants 5 credits the first time a qualifying collision reaches it.
 * OnGearLoaded tunes its rigidbody's sleep threshold and registers the rigidbody with the game
 * controller at every game start.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class Domino : MonoBehaviour, IGearLoadedListener, IRedirectingGear, ICreditRewardingGear
    {
        public CollisionEvent onCollide;

        [SerializeField] CreditRewardedEvent _onCreditRewarded;
        public CreditRewardedEvent onCreditRewarded { get { return _onCreditRewarded; } }

        Rigidbody _rigid;
        bool _activated;

        public void OnGearLoaded()
        {
            _rigid = GetComponent<Rigidbody>();
            // Mass-normalized kinetic energy below which the body may sleep.
            _rigid.sleepThreshold = 0.5f;

            GameController gameController = GameController.instance;
            gameController.onGameStart.AddListener(() => gameController.AddImportantRigidbody(_rigid));
        }

        void OnCollisionEnter(Collision collision)
        {
            // Ignored once activated, for contacts with Ground-tagged colliders, and while
            // GameController.instance.birthPointSphere is non-null. Any other collider, including
            // another domino, activates it once.
            if (_activated
                || collision.collider.gameObject.tag == "Ground"
                || GameController.instance.birthPointSphere != null
            ) { return; }

            onCollide.Invoke(collision);
            onCreditRewarded.Invoke(new CreditRewardedEventArgs { credits = 5, position = transform.position });
            _activated = true;
        }

        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            return null;
        }

        Transform IRedirectingGear.transform { get { return transform; } }
    }
}
