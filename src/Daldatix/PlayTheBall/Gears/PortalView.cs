/*
 * Plays the enter and exit sounds for any object passing through the Portal on this object or a
 * parent; it subscribes in Awake.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    public class PortalView : MonoBehaviour
    {
        void Awake()
        {
            Portal portal = GetComponentInParent<Portal>();
            portal.onEnter.AddListener(OnEnter);
            portal.onExit.AddListener(OnExit);
        }

        void OnEnter(GameObject gobj)
        {
            GameAudios.instance.portal_Enter.Play();
        }

        void OnExit(GameObject gobj)
        {
            GameAudios.instance.portal_Exit.Play();
        }
    }
}
