/*
 * Camera views in the level creator: from the side or from above.
 */
namespace Daldatix.PlayTheBall.LevelCreator
{
    public enum ViewAngle
    {
        Side,
        Top,
    }
}
