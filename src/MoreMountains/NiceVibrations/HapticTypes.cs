/*
 * Kinds of haptic feedback that can be requested.
 */
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact
    }
}
