using Xunit;
using Formula = Soldabex.Density.Formula;

namespace Soldabex.Tests.Density
{
    public class PrintFormulaTests
    {
        // Worked by hand: paper 0.10, solid 1.50, tint 0.50 give paper-relative 1.40 and 0.40;
        // (1 - 10^-0.4) / (1 - 10^-1.4) = 0.60189 / 0.96019. Yule-Nielsen n = 2 halves them: 0.36904 / 0.80047.
        [Fact]
        public void ToneValueByMurrayDaviesAndYuleNielsenAndItsIncrease()
        {
            Assert.Equal(62.6848, Formula.CalculateToneValueByMurrayDavies(0.10, 1.50, 0.50), 3);
            Assert.Equal(55.4236, Formula.CalculateToneValueByMurrayDavies(1.00, 0.30), 3);
            Assert.Equal(46.1030, Formula.CalculateToneValueByYuleNielsen(0.10, 1.50, 0.50, 2), 3);

            Assert.Equal(13, Formula.CalculateToneValueIncrease(50, 63), 9);
            // A tint matches the film value it grew from (50 % read at 63 %, 75 % at 88 %), the smallest below them all,
            // and a solid at 100 % or more.
            var films = new[] { 75, 50, 25 };
            Assert.Equal(50, Formula.MatchFilmToneValues(films, 63));
            Assert.Equal(75, Formula.MatchFilmToneValues(films, 88));
            Assert.Equal(25, Formula.MatchFilmToneValues(films, 20));
            Assert.Equal(100, Formula.MatchFilmToneValues(films, 100));
        }

        // Contrast (1.50 - 1.20) / 1.50; Preucil with C 1.20, M 0.60, Y 0.10: hue error 0.50 / 1.10, grayness 0.10 / 1.20.
        [Fact]
        public void ContrastHueErrorAndGrayness()
        {
            Assert.Equal(20, Formula.CalculateContrast(1.50, 1.20), 9);
            Assert.Equal(100 * 0.50 / 1.10, Formula.CalculateHueError(new[] { 1.20, 0.60, 0.10 }), 9);
            Assert.Equal(100 * 0.10 / 1.20, Formula.CalculateGrayness(new[] { 1.20, 0.60, 0.10 }), 9);
        }

        // Paper 0.07, first ink 0.45, second ink 1.40, overprint 1.65 (all through the second ink's filter).
        // Preucil 1.20 / 1.33; Brunner (10^-0.38 - 10^-1.58) / (1 - 10^-1.33); Ritz (1 - 10^-1.20) / (1 - 10^-1.33).
        [Fact]
        public void TrappingByPreucilBrunnerAndRitz()
        {
            Assert.Equal(90.2256, Formula.CalculateTrappingByPreucil(0.07, 0.45, 1.40, 1.65), 3);
            Assert.Equal(40.9731, Formula.CalculateTrappingByBrunner(0.07, 0.45, 1.40, 1.65), 3);
            Assert.Equal(98.2877, Formula.CalculateTrappingByRitz(0.07, 0.45, 1.40, 1.65), 3);
        }
    }
}
