/*
 * Holds one audio source per sound the game plays.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class GameAudios : MonoBehaviour
    {
        /// <summary>
        /// Cached after the first FindObjectOfType; Unity's null check treats a destroyed
        /// GameAudios as null, so the next get searches again.
        /// </summary>
        private static GameAudios _instance;
        public static GameAudios instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<GameAudios>();
                return _instance;
            }
        }

        /// <summary>
        /// GameScene.CreateGameAudios gives every public AudioSource field its own source by
        /// reflection, so a new sound needs only a new public field here.
        /// </summary>
        public AudioSource accelerator_Accelerate;
        public AudioSource button_Click;
        public AudioSource crystal_PickedUp;
        public AudioSource domino_Collide;
        public AudioSource duplicator_Emit;
        public AudioSource launcher_Awake;
        public AudioSource launcher_Launch;
        public AudioSource level_Failed;
        public AudioSource level_Start;
        public AudioSource level_Succeeded;
        public AudioSource portal_Enter;
        public AudioSource portal_Exit;
        public AudioSource rebounder_Rebound;
        public AudioSource redirector_ChangeDirection;
        public AudioSource simpleObject_Collide;
        public AudioSource stopper_Stop;
    }
}
