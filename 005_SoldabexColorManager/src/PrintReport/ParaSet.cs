using Soldabex.Color;
using Soldabex.DataCore.Data;
using Soldabex.Density;

namespace Soldabex.ColorManager.PrintReport
{
    /// <summary>
    /// The conditions the report's values are evaluated under: the channel, illuminant, observer and density status
    /// of the colour setting, which the sample list copies in before it queues a sample.
    /// </summary>
    public static class ParaSet
    {
        public static string Channel { get; set; }

        public static StandardIlluminant Illum { get; set; } = StandardIlluminant.D50;

        public static StandardObserver Obser { get; set; }

        public static DensityStatus Status { get; set; }

        /// <summary>
        /// A copy of the current conditions, as the colour and density setting of the sample properties.
        /// </summary>
        internal static Conditions Copy()
        {
            return new Conditions { Channel = Channel, Illuminant = Illum, Observer = Obser, DensityStatus = Status };
        }

        internal class Conditions : IColorSetting, IDensitySetting
        {
            public StandardIlluminant Illuminant { get; set; }
            public StandardObserver Observer { get; set; }
            public string Channel { get; set; }
            public DensityPrecision DensityPrecision { get; set; }
            public DensityStatus DensityStatus { get; set; }
        }
    }
}
