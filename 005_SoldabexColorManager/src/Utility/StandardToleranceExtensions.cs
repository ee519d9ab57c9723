using System.Linq;
using ToleranceType = Soldabex.ColorDb.ToleranceType;
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore;

namespace Soldabex.ColorManager.Utility
{
    /// <summary>
    /// The tolerances a target is judged by under the colour setting: the target's own tolerance whose condition fits
    /// the setting's channel, illuminant and observer (or density status), or that has no condition and so applies
    /// under every one, else the tolerance set active in the tolerance setting.
    /// </summary>
    internal static class StandardToleranceExtensions
    {
        public static ITolerance GetColorTolerance(this IStandard standard, ColorSetting colorSetting, ToleranceSetting toleranceSetting = null)
        {
            return standard.Tolerances?.FirstOrDefault(x => !Tolerance.IsDensityTolerance(x) && (x.Condition == null || x.Condition is ColorToleranceCondition c
                       && (c.MeasurementCondition == null || c.MeasurementCondition == colorSetting.Channel)
                       && (c.Illuminant == null || c.Illuminant == colorSetting.Illuminant)
                       && (c.Observer == null || c.Observer == colorSetting.Observer)))
                   ?? FromSetting(toleranceSetting, false);
        }

        public static ITolerance GetDensityTolerance(this IStandard standard, ColorSetting colorSetting, ToleranceSetting toleranceSetting)
        {
            return standard.Tolerances?.FirstOrDefault(x => Tolerance.IsDensityTolerance(x) && (x.Condition == null || x.Condition is DensityToleranceCondition c
                       && (c.MeasurementCondition == null || c.MeasurementCondition == colorSetting.Channel)
                       && (c.DensityStatus == null || c.DensityStatus == colorSetting.DensityStatus)))
                   ?? FromSetting(toleranceSetting, true);
        }

        /// <summary>The colour and density tolerances together (their items and factors in one tolerance).</summary>
        public static ITolerance GetTolerance(this IStandard standard, ColorSetting colorSetting, ToleranceSetting toleranceSetting)
        {
            var parts = new[] { standard.GetColorTolerance(colorSetting, toleranceSetting), standard.GetDensityTolerance(colorSetting, toleranceSetting) }
                .Where(x => x != null).ToArray();
            if (parts.Length < 2)
                return parts.FirstOrDefault();
            var tolerance = new Tolerance();
            foreach (var part in parts)
            {
                foreach (var item in part.Items)
                    tolerance.Items[item.Key] = item.Value;
                foreach (var factor in part.Factors)
                    tolerance.Factors[factor.Key] = factor.Value;
            }
            return tolerance;
        }

        private static ITolerance FromSetting(ToleranceSetting setting, bool density)
        {
            if (setting?.Tolerance == null || (setting.ToleranceType == ToleranceType.Density) != density)
                return null;
            var tolerance = new Tolerance();
            foreach (var item in setting.Tolerance)
                tolerance.Items.Add(item.Key, item.Value);
            return tolerance;
        }
    }
}
