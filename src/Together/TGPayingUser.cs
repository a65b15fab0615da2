/*
 * Tiers that classify a user by how much they pay.
 */
namespace Together
{
    public enum TGPayingUser
    {
        TGNonPayingUser,
        TGSmallPaymentUser,
        TGMediumPaymentUser,
        TGLargePaymentUser
    }
}
