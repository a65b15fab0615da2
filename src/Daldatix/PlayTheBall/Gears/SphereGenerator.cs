/*
 * Holds a ball at its centre when the game starts and launches it along its forward axis once
 * another object enters its trigger, then removes itself. Game start creates a kinematic sphere
 * half a unit above the generator. The trigger starts a delayed emit and pays a single credit
 * reward. The emit drops the reference, raises onSphereEmitted, registers the rigidbody with
 * GameController, waits emitDelay, enables physics, applies the impulse and destroys the
 * generator. Game end clears the reference, so a later trigger does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.Gears
{
    // 球体生成器，游戏开始时生成球体，球体在发射器的中心生成，游戏开始后球出发向箭头方向运动。
    public class SphereGenerator : MonoBehaviour, IRedirectingGear, IGearLoadedListener, IFlatGear, ICreditRewardingGear
    {
        public GearEvent onSphereEmitted;

        [SerializeField]
        private CreditRewardedEvent _onCreditRewarded;
        
        private GameObject _sphere;
        
        [Tooltip("弹射球体时的冲击力。")]
        public float impulse = 10.0f;
        [Tooltip("发射延迟。")]
        public float emitDelay = 0.3f;

        public CreditRewardedEvent onCreditRewarded
        {
            get { return _onCreditRewarded; }
        }

        public void OnGearLoaded()
        {
            GameController controller = GameController.instance;
            controller.onGameStart.AddListener(OnGameStart);
            controller.onGameEnd.AddListener(OnGameEnd);
        }

        // 游戏开始时，生成球体。
        private void OnGameStart()
        {
            _sphere = GameController.instance.CreateSphere(false);
            _sphere.transform.position = transform.position + new Vector3(0, 0.5f, 0);
            // Kinematic keeps the ball in place until DoEmit turns physics back on.
            _sphere.GetComponent<Rigidbody>().isKinematic = true;
        }

        // 游戏结束时，清除引用。
        private void OnGameEnd(GameResult result)
        {
            _sphere = null;
        }

        // 检测是否有物体进入发射器的发射范围。
        private void OnTriggerEnter(Collider other)
        {
            // No held sphere (the game has not started, the ball was already emitted, or the game
            // has ended), the held sphere itself, and Ground-tagged colliders never trigger a
            // launch.
            if (!_sphere || other.gameObject == _sphere || other.gameObject.tag == "Ground")
            {
                return;
            }

            StartCoroutine(DoEmit());

            // This fires once: StartCoroutine runs DoEmit up to its first yield immediately,
            // clearing _sphere, so later entries stop at the guard above.
            onCreditRewarded.Invoke(new CreditRewardedEventArgs
            {
                credits = 5,
                position = transform.position,
            });
            // Any later invocation of the event reaches no listeners.
            onCreditRewarded.RemoveAllListeners();
        }

        // 处理发射的延时和其它操作。
        private IEnumerator DoEmit()
        {
            Rigidbody rigid = _sphere.GetComponent<Rigidbody>();
            // The reference must be cleared before the yield; this is what makes OnTriggerEnter
            // ignore every further entry.
            _sphere = null;    // 丢弃引用。
            
            // 引发球体被发射事件。
            onSphereEmitted.Invoke(rigid.gameObject);

            GameController.instance.AddImportantRigidbody(rigid);

            yield return new WaitForSeconds(emitDelay);
            rigid.isKinematic = false;
            // Impulse changes velocity by impulse divided by mass, so the default 10 on a 1-mass
            // body gives 10 units per second along forward.
            rigid.AddForce(transform.forward * impulse, ForceMode.Impulse);

            // 发射完成后，销毁发射器。
            Destroy(gameObject);
        }
        
        #region IRedirectingGear implementation

        public RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection)
        {
            return null;
        }

        Transform IRedirectingGear.transform { get { return transform; } }

        #endregion
    }
}
