using System.Collections.Generic;
using System.Linq;
using Soldabex.Color;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.DataCore;
using Soldabex.InstrumentCore.Densitometer;
using Xunit;
using ToleranceType = Soldabex.ColorDb.ToleranceType;

namespace Soldabex.Tests.Functions
{
    public class ColorimetricJudgementTests
    {
        private static T Lab<T>(T sample, double l) where T : Sample
        {
            sample.SetColorData("M1", new ColorCIELab(new CIELAB(l, 0, 0), StandardIlluminant.D50, StandardObserver.CIE1931, false));
            return sample;
        }

        // The colorimetric function's judgement (ColorimetricViewModel cannot load under Mono: FunctionViewModel has
        // WPF fields), by the calls it makes: the target's own ΔE2000 tolerance for M1 picks the ΔE row and its
        // factors (kL = 2), the adapter gives the row's value, the item passes ΔL* 1.5 and fails ΔL* 3. Under M2 the
        // target's tolerance does not apply and the active tolerance setting (ΔL*a*b*) judges instead.
        [Fact]
        public void SampleIsJudgedByTheTargetsToleranceForTheSettingsCondition()
        {
            var own = Tolerance.CreateDe00Tolerance();
            own.Items["ColorDiffFormula_DE2000"].Lower = 0;
            own.Items["ColorDiffFormula_DE2000"].Upper = 1;
            own.Factors["KL00"] = 2;
            own.Condition = new ColorToleranceCondition { MeasurementCondition = "M1" };
            var target = Lab(new Standard { Tolerances = new ITolerance[] { own } }, 50);
            var setting = new ColorSetting { MeasurementCondition = MeasurementCondition.M1 };
            var toleranceSetting = new ToleranceSetting();
            toleranceSetting.SetTolerance(ToleranceType.DeltaLab, new Dictionary<string, ToleranceItem> { ["ColorDiff_CIELAB_L"] = new ToleranceItem(-2, 2) });

            var tolerance = target.GetColorTolerance(setting);
            Assert.True(Tolerance.IsDe00Tolerance(tolerance));
            var adapter = new SampleAdapter(setting) { Target = target };
            adapter.SetPropertySetting(tolerance.Factors.ToDictionary(x => x.Key, x => x.Value));
            var item = target.GetTolerance(setting, toleranceSetting).GetItem("ColorDiffFormula_DE2000");
            adapter.Sample = Lab(new Sample(), 51.5);
            // ΔL* / (kL SL) with SL = 1 + 0.015 · 0.75² / √(20 + 0.75²) = 1.00186.
            Assert.Equal(0.7486, (double)adapter.GetValue("ColorDiffFormula_DE2000"), 4);
            Assert.True(item.IsPass((double)adapter.GetValue("ColorDiffFormula_DE2000")));
            adapter.Sample = Lab(new Sample(), 53);
            Assert.False(item.IsPass((double)adapter.GetValue("ColorDiffFormula_DE2000")));

            setting.MeasurementCondition = MeasurementCondition.M2;
            Assert.Null(target.GetColorTolerance(setting));
            var fallback = target.GetTolerance(setting, toleranceSetting);
            Assert.Null(fallback.GetItem("ColorDiffFormula_DE2000"));
            Assert.False(fallback.GetItem("ColorDiff_CIELAB_L").IsPass(3));
        }

        // A tolerance saved for all measurement conditions comes back from the database without a condition: it applies
        // under every condition, the colour one to colour and the density one to density.
        [Fact]
        public void ToleranceWithoutConditionAppliesUnderEveryCondition()
        {
            var color = Tolerance.CreateDe00Tolerance();
            var density = Tolerance.CreateDensityTolerance();
            var target = new Standard { Tolerances = new ITolerance[] { density, color } };
            var setting = new ColorSetting { MeasurementCondition = MeasurementCondition.M2 };

            Assert.Same(color, target.GetColorTolerance(setting));
            Assert.Same(density, target.GetDensityTolerance(setting, null));
        }

        // A row whose text value is not filled yet, with no formatter, shows nothing.
        [Fact]
        public void RowWithoutValueShowsNothing()
        {
            Assert.Null(new DataItemModel<string> { Name = "Common_Name" }.FormattedValue);
        }
    }
}
