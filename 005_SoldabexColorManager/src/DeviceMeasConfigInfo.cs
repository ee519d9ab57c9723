using Soldabex.Color;

namespace Soldabex.ColorManager
{
    /// <summary>
    /// The illuminant and observer set on the colour setting page (as StandardIlluminant and StandardObserver
    /// values), which the density formulas are given before each calculation.
    /// </summary>
    internal static class DeviceMeasConfigInfo
    {
        internal static class InterfaceSetInfo
        {
            public static int IllumTordaro = (int)StandardIlluminant.D50;

            public static int ObserTordaro = (int)StandardObserver.CIE1931;
        }
    }
}
