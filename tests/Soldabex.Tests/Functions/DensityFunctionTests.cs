using System;
using System.Collections.Generic;
using System.Linq;
using Soldabex.Color;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.DataCore;
using Soldabex.Density;
using Xunit;
using Formula = Soldabex.Density.Formula;

namespace Soldabex.Tests.Functions
{
    // The density function view models cannot load under Mono (FunctionViewModel holds WPF inlines); these are the
    // paths they compute through, fed samples as the shell hands them over: spectra in the setting's channel.
    public class DensityFunctionTests
    {
        private static readonly ColorSetting Setting = new ColorSetting { DensityStatus = DensityStatus.T };

        private static ISample Sample(Func<int, double> reflectance)
        {
            var sample = new Sample();
            sample.SetColorData(Setting.Channel, new SpectralData(400, 10, 31,
                Enumerable.Range(0, 31).Select(i => reflectance(400 + 10 * i)).ToArray(), false));
            return sample;
        }

        private static double Density(ISample sample, DensityColor color)
        {
            Formula.CalculateDensity(sample.GetSpectralData(Setting.Channel), DensityStatus.T, color, out _, out var d);
            return d[(int)color - 1];
        }

        private static readonly ISample Paper = Sample(w => 0.85);
        private static readonly ISample Solid = Sample(w => w >= 600 ? 0.05 : w >= 500 ? 0.5 : 0.8);
        private static readonly ISample Tint = Sample(w => w >= 600 ? 0.3 : w >= 500 ? 0.7 : 0.82);

        // Density measurement, contrast, trapping and the plate read a DensityModel: the chosen colour (or the
        // automatic one) relative to the paper white, while the density at one wavelength stays absolute.
        [Fact]
        public void DensityModelReadsTheChosenColourRelativeToPaper()
        {
            var model = new DensityModel(Setting, Solid, Paper) { DensityColor = DensityColor.M };
            Assert.Equal(Density(Solid, DensityColor.M) - Density(Paper, DensityColor.M), model.Density, 9);
            Assert.Equal("M", model.DensityLabel);

            model.DensityColor = DensityColor.Auto;
            Assert.Equal(DensityColor.C, model.DensityColor);
            Assert.Equal(Density(Solid, DensityColor.C) - Density(Paper, DensityColor.C), model.Density, 9);
            Assert.Equal(-Math.Log10(0.05), model.GetSpotDensity(650), 9);
            Assert.Equal(Density(Solid, DensityColor.C), new DensityModel(Setting, Solid).Density, 9);
        }

        // Tone value, tone value increase and print characteristics: paper, solid and tint read in the solid's
        // colour with absolute densities, the Yule-Nielsen factor of that colour, or SCTV from the spectra.
        [Theory]
        [InlineData(ToneValueFormula.MurrayDavies)]
        [InlineData(ToneValueFormula.YuleNielsen)]
        [InlineData(ToneValueFormula.Sctv)]
        public void ToneValueOfATintInTheSolidsColour(ToneValueFormula formula)
        {
            var factors = new Dictionary<DensityColor, double> { { DensityColor.C, 2 }, { DensityColor.M, 9 } };
            double p = Density(Paper, DensityColor.C), s = Density(Solid, DensityColor.C), t = Density(Tint, DensityColor.C);
            var expected = formula == ToneValueFormula.MurrayDavies ? Formula.CalculateToneValueByMurrayDavies(p, s, t)
                : formula == ToneValueFormula.YuleNielsen ? Formula.CalculateToneValueByYuleNielsen(p, s, t, 2)
                : Formula.CalculateToneValueBySctv(Paper.GetSpectralData(Setting.Channel), Solid.GetSpectralData(Setting.Channel),
                    Tint.GetSpectralData(Setting.Channel), Setting.Illuminant, Setting.Observer);

            Assert.Equal(expected / 100, DensityHelper.CalculateToneValue(Setting, Paper, Solid, Tint, DensityColor.Auto, formula, factors), 9);
            Assert.Equal(double.NaN, DensityHelper.CalculateToneValue(Setting, Paper, Solid, new Sample(), DensityColor.C, formula, factors));
        }
    }
}
