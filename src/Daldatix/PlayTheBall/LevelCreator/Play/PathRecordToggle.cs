/*
 * Records the ball's path during a test play while its Toggle is on, and hands each finished path
 * to LevelCreator.instance.tipPath. The list _path is shared by reference with the PathRecorder
 * that is added to the birth-point sphere at game start. It is cleared after every game end and
 * whenever the toggle turns off.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Play
{
    [RequireComponent(typeof(Toggle))]
    public class PathRecordToggle : MonoBehaviour
    {
        public UnityEvent onRecorded;

        private List<Vector3> _path = new List<Vector3>();

        void Start()
        {
            var gameController = GameController.instance;
            var toggle = GetComponent<Toggle>();

            toggle.onValueChanged.AddListener((toggled) =>
            {
                // Turning recording on aborts any running game, so recording begins with the next
                // game start.
                if (toggled)
                    gameController.AbortGame();
                else
                    _path.Clear();
            });

            gameController.onGameStart.AddListener(() =>
            {
                if (!toggle.isOn)
                    return;
                StartCoroutine(DelayedAddRecorder());
            });

            gameController.onGameEnd.AddListener((result) =>
            {
                if (!toggle.isOn || result.aborted)
                {
                    _path.Clear();
                    return;
                }

                // ToList copies the points, because _path is cleared right afterwards and the same
                // list is reused for the next run.
                LevelCreator.instance.tipPath = _path.ToList();
                onRecorded.Invoke();
                _path.Clear();
            });
        }

        /// <summary>
        /// Waits one frame after onGameStart, then adds a PathRecorder to the birth-point sphere
        /// and hands it _path itself rather than a copy.
        /// </summary>
        IEnumerator DelayedAddRecorder()
        {
            yield return null;
            GameController.instance.birthPointSphere.AddComponent<PathRecorder>().path = _path;
        }
    }
}
