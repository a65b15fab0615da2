/*
 * A gear lying flat on the ground: it is scaled in and out instead of raised and sunk.
 */
namespace Daldatix.PlayTheBall
{
    public interface IFlatGear : IGear
    {
    }
}
