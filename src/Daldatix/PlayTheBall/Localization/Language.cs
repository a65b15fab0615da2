/*
 * Languages that the game's localization can select.
 */
namespace Daldatix.PlayTheBall.Localization
{
    public enum Language
    {
        English,
        SimplifiedChinese,
        TraditionalChinese,
    }
}
