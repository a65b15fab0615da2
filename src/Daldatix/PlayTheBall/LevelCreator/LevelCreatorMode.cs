/*
 * Modes of the level creator: editing, placing or playing.
 */
namespace Daldatix.PlayTheBall.LevelCreator
{
    public enum LevelCreatorMode
    {
        Edit,
        Place,
        Play,
    }
}
