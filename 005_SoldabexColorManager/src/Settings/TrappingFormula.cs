/*
 * Lists the three trapping formula choices, numbered 0 to 2 by default.
 */
namespace Soldabex.ColorManager.Settings
{
    public enum TrappingFormula
    {
        Preucil,
        Brunner,
        Ritz
    }
}
