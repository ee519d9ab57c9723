using Soldabex.DataCore;
using Soldabex.InstrumentCore.Densitometer;

namespace Soldabex.ColorManager.Utility
{
    /// <summary>
    /// A sample's colour data by measurement condition: the instrument names each channel after its condition
    /// ("M0" to "M3").
    /// </summary>
    internal static class SampleChannelExtensions
    {
        public static bool HasChannel(this ISample sample, MeasurementCondition mc)
        {
            return sample.GetChannel(mc) != null;
        }

        public static IColorData GetChannel(this ISample sample, MeasurementCondition mc)
        {
            return sample.GetColorData(mc.ToString());
        }
    }
}
