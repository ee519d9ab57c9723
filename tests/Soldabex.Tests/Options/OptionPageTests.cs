using System;
using System.Collections.Generic;
using System.Linq;
using Soldabex.Color;
using Soldabex.ColorDb;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.ViewModels.Options;
using Soldabex.ColorManager.ViewModels.Widgets;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.Density;
using Soldabex.InstrumentCore.Densitometer;
using Xunit;

namespace Soldabex.Tests.Options
{
    // The option pages read the shell through IoC, which is one for the process: tests that set it run one at a time.
    [Collection("IoC")]
    public class OptionPageTests
    {
        [FunctionSetting(typeof(HueErrorGraynessSetting))]
        private class WhiteBaseFunction
        {
        }

        private class Catalog : IFunctionCatalog
        {
            public string Name => "Default";

            public IEnumerable<Lazy<IFunctionViewModel, BriefViewAttribute>> Functions { get; } = new[]
            {
                new Lazy<IFunctionViewModel, BriefViewAttribute>(() => null, new BriefViewAttribute(typeof(WhiteBaseFunction)))
            };

            public ICollection<Lazy<IFunctionViewModel, BriefViewAttribute>> ActiveFunctions => Functions.ToList();
        }

        // Opening the page shows the stored settings and leaves them (and the stored tolerance) as they are; a change
        // on the page is written through at once.
        [Fact]
        public void ColorSettingPageLoadsTheStoredSettingsAndWritesChanges()
        {
            var shell = new FakeShell().Install();
            var stored = shell.SystemConfig.GetFunctionSetting<ColorSetting>();
            stored.MeasurementCondition = MeasurementCondition.M1;
            stored.Illuminant = StandardIlluminant.D65;
            stored.Observer = StandardObserver.CIE1964;
            stored.DensityStatus = DensityStatus.E;
            stored.DeltaEMethod = DeltaEMethod.CIEDE2000;
            var tolerance = shell.SystemConfig.GetFunctionSetting<ToleranceSetting>();
            tolerance.SetTolerance(ToleranceType.CIEDE2000, new Dictionary<string, ToleranceItem> { ["ColorDiffFormula_DE2000"] = new ToleranceItem(double.NaN, 2) });

            var page = new ColorSettingViewModel();
            page.Activate();
            Assert.Equal(StandardIlluminant.D65, page.Illuminant);
            Assert.Equal(new Enum[] { MeasurementCondition.M1, StandardIlluminant.D65, StandardObserver.CIE1964, DensityStatus.E, DeltaEMethod.CIEDE2000 },
                new Enum[] { stored.MeasurementCondition, stored.Illuminant, stored.Observer, stored.DensityStatus, stored.DeltaEMethod });
            Assert.Equal(ToleranceType.CIEDE2000, tolerance.ToleranceType);
            Assert.Equal(2, page.ToleranceSettingViewModel.ToleranceModel.GetItem("ColorDiffFormula_DE2000").Upper);

            page.DensityStatus = DensityStatus.T;
            Assert.Equal(DensityStatus.T, stored.DensityStatus);
        }

        // The page lists the white-base settings of the catalog's functions and chooses the white base.
        [Fact]
        public void DensityWhiteBasePageListsTheFunctionsSettings()
        {
            var shell = new FakeShell().Install();
            shell.CurrentCatalog = new Catalog();
            var page = new DensityWhiteBaseSettingViewModel();
            page.Activate();
            Assert.Same(shell.SystemConfig.GetFunctionSetting<HueErrorGraynessSetting>(), page.CustomizedWhiteBases.Single().Value);

            page.IsCustomized = true;
            Assert.Equal(DensityWhiteBase.Customized, shell.SystemConfig.GetFunctionSetting<ColorSetting>().DensityWhiteBase);
            Assert.False(page.IsAbsolute);
        }

        [Fact]
        public void CmyBalancePageKeepsTheBalanceInRange()
        {
            var shell = new FakeShell().Install();
            var page = new CmyBalanceSettingViewModel();
            page.Activate();
            page.Balance = 0.2;
            Assert.Equal(0.2, shell.SystemConfig.GetFunctionSetting<CmyBalanceSetting>().Balance);
            Assert.Throws<ArgumentOutOfRangeException>(() => page.Balance = 1);
        }

        // The default tolerance page offers the software defaults, ±0.01 for the XYZ and Yxy differences.
        [Fact]
        public void DefaultTolerancesCoverTheXyzAndYxyDifferences()
        {
            var setting = new ToleranceSetting();
            Assert.All(new[] { "ColorDiff_CIEXYZ_X", "ColorDiff_CIEXYZ_Z", "ColorDiff_CIEYxy_x" },
                x => Assert.Equal((-0.01, 0.01), (setting.GetDefaultToleranceOfProperty(x)?.Lower, setting.GetDefaultToleranceOfProperty(x)?.Upper)));
        }

        // Yule-Nielsen shows the stored per-colour factors; one value for all colours is stored when the page is left.
        // Other formulas have no factors.
        [Fact]
        public void ToneValuePageEditsTheFormulaAndItsFactors()
        {
            var shell = new FakeShell().Install();
            var setting = shell.SystemConfig.GetFunctionSetting<ToneValueSetting>();
            setting.ToneValueFormula = ToneValueFormula.YuleNielsen;
            var page = new ToneValueSettingViewModel();
            page.Activate();
            Assert.True(page.HasCoefficients);
            page.IsAllTheSame = true;
            page.Coefficient = 1.7;
            page.Deactivate(false);
            Assert.All(setting.YuleNielsenFactors.Values, x => Assert.Equal(1.7, x));

            page.Activate();
            page.ToneValueFormula = ToneValueFormula.Sctv;
            Assert.Null(page.Coefficients);
            page.Deactivate(false);
            Assert.Equal(ToneValueFormula.Sctv, setting.ToneValueFormula);
        }

        // A new patch count stores its default patches; patches that do not decrease are reported and not stored.
        [Fact]
        public void ToneValueIncreasePageStoresDecreasingPatches()
        {
            var shell = new FakeShell().Install();
            var setting = shell.SystemConfig.GetFunctionSetting<ToneValueIncreaseSetting>();
            var page = new ToneValueIncreaseSettingViewModel();
            page.Activate();
            page.TintPatchCount = 2;
            Assert.Equal(new[] { 80, 40 }, setting.TintPatches);

            page.TintPatches[1].Percentage = 80;
            page.Accept();
            Assert.Single(shell.Errors);
            Assert.Equal(new[] { 80, 40 }, setting.TintPatches);
        }

        // Items ticked in a category are added to the sample list's displayed items.
        [Fact]
        public void DataItemPageAddsTickedItemsToTheSampleList()
        {
            var shell = new FakeShell().Install();
            var page = new DataItemSettingViewModel();
            page.Activate();
            var category = page.Categories.First(x => !x.HasSubCategory && x.Items.Any(i => i.IsEnable));
            var item = category.Items.First(x => x.IsEnable);
            page.CurrentCategory = category;
            item.IsSelected = true;
            page.AddSelectedItems();
            Assert.Equal(item.Name, shell.SystemConfig.GetFunctionSetting<SampleListSetting>().DisplayedItems.Last());
            Assert.False(item.IsEnable);
        }

        // The data item page's column editors (its editor lookup needs WPF): the metamerism index's reference
        // illuminant, stored beside its test illuminant, is the one shown and written back; an edited shade
        // tolerance marks its editor modified, which is what Accept stores.
        [Fact]
        public void ColumnSettingEditorsShowAndMarkTheirEdits()
        {
            var mi = new IlluminantObserverSelectorViewModel
            {
                PropertySetting = new Dictionary<string, object>
                {
                    ["Illuminant"] = StandardIlluminant.D50, ["Observer"] = StandardObserver.CIE1931,
                    ["RefIlluminant"] = StandardIlluminant.D65, ["RefObserver"] = StandardObserver.CIE1964
                }
            };
            Assert.Equal(StandardIlluminant.D65, mi.SelectedIlluminantObserverPair.Illuminant);
            mi.SelectedIlluminantObserverPair = new IlluminantObserverPair(StandardIlluminant.A, StandardObserver.CIE1964);
            Assert.Equal(new object[] { StandardIlluminant.D50, StandardIlluminant.A },
                new[] { mi.PropertySetting["Illuminant"], mi.PropertySetting["RefIlluminant"] });

            var shade = new ShadeNumberToleranceSettingViewModel { PropertySetting = SampleProperties.GetPropertyDefaultSetting("ColorIndex_555Shade") };
            Assert.False(shade.IsModified);
            shade.ToleranceL = 2;
            Assert.True(shade.IsModified);
            Assert.Equal(2d, shade.PropertySetting["ShadeTolerance_L"]);
        }
    }
}
