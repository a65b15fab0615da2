/*
 * Plays the domino's collision sound and a vibration impact whenever the Domino on this object or
 * a parent raises onCollide; the subscription happens in Awake.
 */
using UnityEngine;
using Daldatix.PlayTheBall.Vibration;

namespace Daldatix.PlayTheBall.Gears
{
    public class DominoView : MonoBehaviour
    {
        void Awake()
        {
            Domino domino = GetComponentInParent<Domino>();
            domino.onCollide.AddListener(OnCollide);
        }

        void OnCollide(Collision collision)
        {
            GameAudios.instance.domino_Collide.Play();
            VibrationController.instance.Impact();
        }
    }
}
