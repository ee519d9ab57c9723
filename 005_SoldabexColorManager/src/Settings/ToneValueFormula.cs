/*
 * Lists the three tone value formula choices, numbered 0 to 2 by default.
 */
namespace Soldabex.ColorManager.Settings
{
    public enum ToneValueFormula
    {
        MurrayDavies,
        YuleNielsen,
        Sctv
    }
}
