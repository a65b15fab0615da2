/*
 * Crystal packs for sale; None, the default value, means no product.
 */
namespace Daldatix.PlayTheBall.Purchase
{
    public enum ProductType
    {
        None,

        Crystals_60,
        Crystals_135,
        Crystals_300,
        Crystals_660,
    }
}
