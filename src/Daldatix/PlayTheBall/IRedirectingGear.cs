/*
 * A gear that turns a hit position and direction into a RedirectResult, or null.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public interface IRedirectingGear : IGear
    {
        Transform transform { get; }
        RedirectResult? Redirect(Vector3 hitPosition, Vector3 hitDirection);
    }
}
