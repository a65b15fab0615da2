/*
 * Declares a serializable UnityEvent carrying a GameObject and a Launcher.
 */
using UnityEngine;
using UnityEngine.Events;
using Daldatix.PlayTheBall.Player;

namespace Daldatix.PlayTheBall.Gears
{
    [System.Serializable]
    public class StopperStopEvent : UnityEvent<GameObject, Launcher> { }
}
