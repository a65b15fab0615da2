/*
 * Marks a gear component; MapLoader and GameController find gears by it.
 */
namespace Daldatix.PlayTheBall
{
    public interface IGear
    {
    }
}
