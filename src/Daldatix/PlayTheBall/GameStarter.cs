/*
 * Starts a game on the inspector-assigned map at scene start, passing true for instantiate.
 */
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class GameStarter : MonoBehaviour
    {
        public Transform map;
        private void Start()
        {
            GameController.instance.StartGame(map, true);
        }
    }
}
