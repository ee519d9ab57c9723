/*
 * Round-trips a SystemConfig through a temporary file. The test changes values in four kinds of
 * function setting, saves the config, and loads it back with those four types. It then asserts
 * that each value survived, including a trapping setting stored under the key "Other" apart from
 * the unkeyed one.
 */
using System.IO;
using Soldabex.Color;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.Density;
using Soldabex.LanguageTrans;
using Xunit;

namespace Soldabex.Tests.Shell
{
    public class SystemConfigTests
    {
        [Fact]
        public void SettingsSavedOnExitAreReadAtTheNextStart()
        {
            var config = new SystemConfig();
            var colorSetting = config.GetFunctionSetting<ColorSetting>();
            colorSetting.Illuminant = StandardIlluminant.D65;
            colorSetting.DensityStatus = DensityStatus.E;
            colorSetting.FactorsSetting.CIEDE00.L = 2;
            config.GetFunctionSetting<ToneValueSetting>().YuleNielsenFactors[DensityColor.M] = 1.7;
            ((TrappingSetting)config.GetFunctionSetting("Other", typeof(TrappingSetting))).TrappingFormula = TrappingFormula.Ritz;
            config.GetFunctionSetting<ContrastSetting>().IsPaperWhiteBase = true;
            // A random file name in the temp folder keeps separate test runs from sharing a file.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                config.Save(path);
                var loaded = SystemConfig.Load(path, new[] { typeof(ColorSetting), typeof(ToneValueSetting), typeof(TrappingSetting), typeof(ContrastSetting) });

                var loadedColor = loaded.GetFunctionSetting<ColorSetting>();
                Assert.Equal(StandardIlluminant.D65, loadedColor.Illuminant);
                Assert.Equal(DensityStatus.E, loadedColor.DensityStatus);
                Assert.Equal(2, loadedColor.FactorsSetting.CIEDE00.L);
                Assert.Equal(1.7, loaded.GetFunctionSetting<ToneValueSetting>().YuleNielsenFactors[DensityColor.M]);
                Assert.Equal(TrappingFormula.Ritz, ((TrappingSetting)loaded.GetFunctionSetting("Other", typeof(TrappingSetting))).TrappingFormula);
                // The unkeyed trapping setting is a different instance from the "Other" one, so it
                // stays Preucil while the keyed one holds Ritz.
                Assert.Equal(TrappingFormula.Preucil, loaded.GetFunctionSetting<TrappingSetting>().TrappingFormula);
                var contrast = loaded.GetFunctionSetting<ContrastSetting>();
                // Both values are checked as one tuple, with the display name compared against its
                // translated text.
                Assert.Equal((true, S._("ContrastViewModel")), (contrast.IsPaperWhiteBase, contrast.DisplayName));
            }
            finally
            {
                // Runs even when an assertion fails, so no temp file is left behind.
                File.Delete(path);
            }
        }
    }
}
