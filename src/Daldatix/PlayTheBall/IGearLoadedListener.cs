/*
 * Lets Unity's ExecuteEvents deliver OnGearLoaded to a component that implements it.
 */
using UnityEngine.EventSystems;

namespace Daldatix.PlayTheBall
{
    public interface IGearLoadedListener : IEventSystemHandler
    {
        void OnGearLoaded();
    }
}
