/*
 * Shows the current sample's colorimetric readings against the selected target as two bound row
 * lists, one of absolute values and one of differences, together with a triaxial chart and a
 * pass/fail judgement. The active ColorimetricFunction decides which rows exist.
 * ReloadColorimetricFunctionModels rebuilds the rows and picks the chart; FillValues then reads
 * every row from the shared SampleAdapter, sets the judgement and feeds the chart. Handlers and
 * OnActivate update the adapter first and then call these two in that order, because FillValues
 * indexes rows that only a reload creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Soldabex.Chromaticity;
using Soldabex.Color;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Charts;
using Soldabex.ColorManager.ViewModels.Db;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using MahApps.Metro.IconPacks;
using Soldabex.DataCore.Models;
using Soldabex.InstrumentCore;
using Soldabex.Density;
using LiveCharts.Wpf;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(ColorimetricViewModel), null, "PackIconMaterial,CodeLessThan")]
    internal sealed class ColorimetricViewModel :
        FunctionViewModel<ColorimetricSetting>,
        IHandle<TargetChangedMessage>,
        IHandle<ColorimetricFunctionChangedMessage>,
        IHandle<DensityColorChangedMessage>,
        IHandle<MeasurementResultMessage>,
        IHandle<TargetSelectChangedMessageTordaro>
    {
        /// <summary>
        /// Holds one chart view model per chart type. Switching the function or the delta toggle
        /// back therefore reuses the earlier instance and whatever state it kept.
        /// </summary>
        Dictionary<Type, TriaxialChartViewModel> _chartModels = new Dictionary<
            Type,
            TriaxialChartViewModel
        >();
        SampleAdapter _sampleAdapter;
        TriaxialChartViewModel _chartModel;

        public BindableCollection<DataItemModel<double?>> ValueItems { get; } =
            new BindableCollection<DataItemModel<double?>>();

        public BindableCollection<DataItemModel<double?>> DeltaItems { get; } =
            new BindableCollection<DataItemModel<double?>>();

        public SampleAdapter SampleAdapter
        {
            get { return _sampleAdapter; }
            set
            {
                _sampleAdapter = value;
                NotifyOfPropertyChange(() => SampleAdapter);
            }
        }

        /// <summary>
        /// Null when no row could be checked or no indication is shown; false once any checked
        /// difference fails its tolerance.
        /// </summary>
        bool? _judgement;

        public bool? Judgement
        {
            get { return _judgement; }
            set
            {
                if (value == _judgement)
                    return;
                _judgement = value;
                NotifyOfPropertyChange(() => Judgement);
            }
        }

        public TriaxialChartViewModel ChartModel
        {
            get { return _chartModel; }
            set
            {
                if (Equals(value, _chartModel))
                    return;
                _chartModel = value;
                NotifyOfPropertyChange(() => ChartModel);
            }
        }

        public override string DisplayName => S._("ColorimetricViewModel");

        /// <summary>
        /// Relies on OnInitialize having created SampleAdapter. The result is also stored in
        /// WorkContext so that OnActivate can restore it after this view has been inactive.
        /// </summary>
        public void Handle(MeasurementResultMessage message)
        {
            SampleAdapter.Sample = message.Result;
            FillValues();
            WorkContext.CurrentSampleTordaro = message.Result;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // A new target's own tolerance may pick another ΔE row, so the rows are rebuilt.
            if (WorkContext.Target != null)
            {
                SampleAdapter.Target = WorkContext.Target;
                ReloadColorimetricFunctionModels();
            }
            // The reference comparison skips reassigning a sample the adapter already holds.
            if (
                WorkContext.CurrentSampleTordaro != null
                && WorkContext.CurrentSampleTordaro != SampleAdapter.Sample
            )
            {
                SampleAdapter.Sample = WorkContext.CurrentSampleTordaro;
            }

            FillValues();
        }

        /// <summary>
        /// Creates the requested chart view model on first use and returns the cached instance on
        /// later calls.
        /// </summary>
        T GetChartViewModel<T>()
            where T : TriaxialChartViewModel, new()
        {
            if (!_chartModels.ContainsKey(typeof(T)))
                _chartModels[typeof(T)] = new T();
            return _chartModels[typeof(T)] as T;
        }

        void ResetChartModel()
        {
            // Each density variant shares the chart of its plain colour space. Every function has
            // a delta chart and a plain chart, chosen by ShowDeltaChart. Any unlisted function
            // throws.
            switch (Setting.Function)
            {
                case ColorimetricFunction.Lab:
                case ColorimetricFunction.DensityWithLab:
                    if (ShowDeltaChart)
                        ChartModel = GetChartViewModel<DeltaLabChartViewModel>();
                    else
                        ChartModel = GetChartViewModel<LabChartViewModel>();
                    break;
                case ColorimetricFunction.Lch:
                case ColorimetricFunction.DensityWithLch:
                    if (ShowDeltaChart)
                        ChartModel = GetChartViewModel<DeltaLchChartViewModel>();
                    else
                        ChartModel = GetChartViewModel<LchChartViewModel>();
                    break;
                case ColorimetricFunction.Xyz:
                    if (ShowDeltaChart)
                        ChartModel = GetChartViewModel<DeltaXyzChartViewModel>();
                    else
                        ChartModel = GetChartViewModel<XyzChartViewModel>();
                    break;
                case ColorimetricFunction.Yxy:
                    if (ShowDeltaChart)
                        ChartModel = GetChartViewModel<DeltaYxyChartViewModel>();
                    else
                        ChartModel = GetChartViewModel<XyzChartViewModel>();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Applied on every swap, so a cached or new chart follows the current auto-fit
            // setting.
            ChartModel.IsAutoFitAxes = Setting.IsAutoFitChart;
        }

        Func<double?, string> GetFormatter(string valueName)
        {
            // The formatter is looked up on each call. It therefore follows ColorSetting as it
            // stands when the value is displayed, not as it stood when the row was built.
            return x => FormatHelper.GetStringFormatter(valueName, ColorSetting).Invoke(x);
        }

        string getDeltaEMethod()
        {
            // A target tolerance of a recognised kind takes precedence over the global setting.
            // For example, a tolerance accepted by IsDe00Tolerance yields the DE2000 row whatever
            // ColorSetting.DeltaEMethod says.
            var tolerance = SampleAdapter.Target?.GetColorTolerance(ColorSetting);
            if (tolerance != null)
            {
                if (DataCore.Tolerance.IsDe76Tolerance(tolerance))
                    return "ColorDiffFormula_DE1976";
                if (DataCore.Tolerance.IsDe94Tolerance(tolerance))
                    return "ColorDiffFormula_DE1994";
                if (DataCore.Tolerance.IsDe00Tolerance(tolerance))
                    return "ColorDiffFormula_DE2000";
                if (DataCore.Tolerance.IsCmcDeTolerance(tolerance))
                    return "ColorDiffFormula_CMCDE";
            }
            // Without a recognised target tolerance, the XYZ and Yxy functions get no ΔE row
            // (null). Lab and Lch fall back to ColorSetting.DeltaEMethod and throw on an unknown
            // method.
            if (
                Setting.Function != ColorimetricFunction.Xyz
                && Setting.Function != ColorimetricFunction.Yxy
            )
            {
                switch (ColorSetting.DeltaEMethod)
                {
                    case DeltaEMethod.CIEDE1976:
                        return "ColorDiffFormula_DE1976";
                    case DeltaEMethod.CIEDE1994:
                        return "ColorDiffFormula_DE1994";
                    case DeltaEMethod.CIEDE2000:
                        return "ColorDiffFormula_DE2000";
                    case DeltaEMethod.CMCDE:
                        return "ColorDiffFormula_CMCDE";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return null;
        }

        IDictionary<string, double> getColorFormulaFactors()
        {
            var tolerance = SampleAdapter.Target?.GetColorTolerance(ColorSetting);
            // Non-empty target tolerance factors win. An empty or missing set falls back to the
            // setting's factors. If that is also null, FillValues leaves the adapter's factors
            // unchanged.
            if (tolerance?.Factors.Count > 0)
                return tolerance.Factors.ToDictionary(x => x.Key, x => x.Value);
            var factors = ColorSetting.GetDeMethodFactors();
            if (factors == null)
                return null;
            return factors.ToDictionary();
        }

        void ReloadColorimetricFunctionModels()
        {
            ColorSpace colorSpace;
            switch (Setting.Function)
            {
                case ColorimetricFunction.Lab:
                case ColorimetricFunction.DensityWithLab:
                    colorSpace = ColorSpace.CIE_LAB;
                    break;
                case ColorimetricFunction.Lch:
                case ColorimetricFunction.DensityWithLch:
                    colorSpace = ColorSpace.CIE_LCH;
                    break;
                case ColorimetricFunction.Xyz:
                    colorSpace = ColorSpace.CIE_XYZ;
                    break;
                case ColorimetricFunction.Yxy:
                    colorSpace = ColorSpace.CIE_Yxy;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Rows are rebuilt in a fixed order: the optional density row at index 0, then the
            // colour or colour-difference rows, with the ΔE row last in DeltaItems. FillValues,
            // GetDeltaColor and the density-colour handler all rely on this order.
            ValueItems.Clear();
            DeltaItems.Clear();

            if (IsWithDensity)
            {
                // The row name also serves as the key for SampleAdapter.GetValue, for the
                // formatter and for the tolerance lookup, so it must match the density mode.
                var value = Setting.DensityColor == DensityColor.Auto ? "Density_Auto" : "Density_Spot";
                ValueItems.Add(
                    new DataItemModel<double?> { Name = value, Formatter = GetFormatter(value) }
                );
                value =
                    Setting.DensityColor == DensityColor.Auto ? "DensityDiff_Auto" : "DensityDiff_Spot";
                DeltaItems.Add(
                    new DataItemModel<double?> { Name = value, Formatter = GetFormatter(value) }
                );
            }
            ValueItems.AddRange(
                SampleProperties.GetColorItems(colorSpace).Select(x => new DataItemModel<double?>
                {
                    Name = x,
                    Formatter = GetFormatter(x),
                })
            );
            DeltaItems.AddRange(
                SampleProperties.GetColorDiffItems(colorSpace).Select(x => new DataItemModel<double?>
                {
                    Name = x,
                    Formatter = GetFormatter(x),
                })
            );

            var deltaEMethod = getDeltaEMethod();
            if (deltaEMethod != null)
                DeltaItems.Add(
                    new DataItemModel<double?>
                    {
                        Name = deltaEMethod,
                        Formatter = GetFormatter(deltaEMethod)
                    }
                );

            // The chart is reset last so that it matches the function the rows were just built
            // for.
            ResetChartModel();
        }

        void FillValues()
        {
            // Factors are applied before any value is read, so the ΔE row is computed with them.
            var deMethodFactors = getColorFormulaFactors();
            if (deMethodFactors != null)
                SampleAdapter.SetPropertySetting(deMethodFactors);

            // With no sample, or an adapter without values, every row is blanked rather than left
            // showing the previous reading.
            if (SampleAdapter.Sample == null || !SampleAdapter.HasValue)
            {
                // reset all value
                foreach (var item in ValueItems)
                    item.Value = null;
                // reset all delta
                foreach (var item in DeltaItems)
                    item.Value = null;
            }
            else
            {
                // fill value
                foreach (var item in ValueItems)
                    item.Value = (double?)SampleAdapter.GetValue(item.Name);

                // fill delta
                foreach (var item in DeltaItems)
                    item.Value = (double?)SampleAdapter.GetValue(item.Name);

                // In these modes row 0 is the density row. Its label gets Item1 of the target's
                // auto or spot density, or the sample's when there is no target. The suffix is "-"
                // or "-λ", with Δ added in the difference row.
                if (IsWithDensity)
                {
                    if (Setting.DensityColor == DensityColor.Auto)
                    {
                        var autoDensity =
                            SampleAdapter.Target != null
                                ? SampleAdapter.Target.GetAutoDensity(ColorSetting)
                                : SampleAdapter.Sample.GetAutoDensity(ColorSetting);
                        ValueItems[0].DisplayedName = S._("Density") + "-" + autoDensity.Item1;
                        DeltaItems[0].DisplayedName = S._("Density") + "-Δ" + autoDensity.Item1;
                    }
                    else if (Setting.DensityColor == DensityColor.Spot)
                    {
                        var spotDensity =
                            SampleAdapter.Target != null
                                ? SampleAdapter.Target.GetSpotDensity(ColorSetting)
                                : SampleAdapter.Sample.GetSpotDensity(ColorSetting);
                        ValueItems[0].DisplayedName =
                            S._("Density") + "-λ" + spotDensity.Item1.ToString();
                        DeltaItems[0].DisplayedName =
                            S._("Density") + "-Δλ" + spotDensity.Item1.ToString();
                    }
                }
            }

            // set judgement
            {
                // Reset first so that a missing target, a hidden indication or a missing tolerance
                // leaves no stale verdict.
                Judgement = null;
                if (SampleAdapter.Target != null && ColorSetting.IsShowPassOrNotIndication)
                {
                    var tol = SampleAdapter.Target.GetTolerance(
                        ColorSetting,
                        SystemConfig.GetFunctionSetting<ToleranceSetting>()
                    );
                    if (tol != null)
                    {
                        // Each checked row overwrites Judgement, and the loop stops at the first
                        // failure. The result is false if any checked row fails, true if all
                        // checked rows pass, and null if no row has both a value and a tolerance
                        // item.
                        foreach (var item in DeltaItems)
                        {
                            var name = item.Name;
                            // The auto-density tolerance is keyed by the detected colour. The
                            // generic row name is therefore replaced with DensityDiff_ followed by
                            // the adapter's Density_AutoColor value.
                            if (item.Name == "DensityDiff_Auto")
                            {
                                name = "DensityDiff_" + SampleAdapter.GetValue("Density_AutoColor")?.ToString();
                            }
                            var toleranceItem = tol.GetItem(name);
                            if (item.Value != null && toleranceItem != null)
                            {
                                Judgement = toleranceItem.IsPass(item.Value.Value);
                                if (!(Judgement ?? true))
                                    break;
                            }
                        }
                    }
                }

                // Runs after the rows are filled, because the delta chart reads its point from
                // DeltaItems.
                RefreshChart();
            }
        }

        void RefreshChart()
        {
            // An absolute colour chart gets standard and sample data for the configured channel,
            // and either may be null. A difference chart is updated only when both target and
            // sample exist; otherwise it keeps its last point.
            ChartModel.Observer = ColorSetting.Observer;
            {
                var chart = ChartModel as ColorChartViewModel;
                if (chart != null)
                {
                    chart.SetStandard(SampleAdapter.Target?.GetColorData(ColorSetting.Channel));
                    chart.SetSample(SampleAdapter.Sample?.GetColorData(ColorSetting.Channel));
                    return;
                }
            }
            {
                var chart = ChartModel as ColorDiffChartViewModel;
                if (chart != null && SampleAdapter.Target != null && SampleAdapter.Sample != null)
                {
                    chart.SetDelta(GetDeltaColor());
                }
            }
        }

        /// <summary>
        /// Builds the point from the displayed difference rows. The first colour-difference row
        /// becomes Z and the next two become X and Y, each index shifted by one when a density row
        /// leads. Missing values plot as 0.
        /// </summary>
        ITriaxialPoint GetDeltaColor()
        {
            if (SampleAdapter.Target == null || SampleAdapter.Sample == null)
                return null;
            if (IsWithDensity)
                return new DefaultTriaxialPoint
                {
                    X = DeltaItems[2].Value ?? 0,
                    Y = DeltaItems[3].Value ?? 0,
                    Z = DeltaItems[1].Value ?? 0,
                };
            return new DefaultTriaxialPoint
            {
                X = DeltaItems[1].Value ?? 0,
                Y = DeltaItems[2].Value ?? 0,
                Z = DeltaItems[0].Value ?? 0,
            };
        }

        bool IsWithDensity =>
            Setting.Function == ColorimetricFunction.DensityWithLab
            || Setting.Function == ColorimetricFunction.DensityWithLch;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The two pickers read the current setting through delegates, so they stay in step
            // with later changes made by the message handlers.
            Shortcuts = new IButtonModel[]
            {
                new ButtonModel(
                    new PackIconMaterial { Kind = PackIconMaterialKind.RulerSquare },
                    new RelayCommand(o =>
                    {
                        SetTarget();
                    }),
                    nameof(TargetSelectionViewModel)
                ),
                new ColorimetricFunctionSettingButtonModel(Shell, () => Setting.Function),
                new SetDensityColorButtonModel(
                    Shell,
                    () => Setting.DensityColor,
                    ColorListType.AutoAndSpot
                ),
            };
            // Must run before the reload, and before any handler or OnActivate dereferences the
            // adapter.
            SampleAdapter = new SampleAdapter(ColorSetting);
            ReloadColorimetricFunctionModels();
        }

        public void Handle(TargetChangedMessage message)
        {
            SampleAdapter.Target = message.Target;
            ReloadColorimetricFunctionModels();
            FillValues();
        }

        public void Handle(TargetSelectChangedMessageTordaro message)
        {
            SampleAdapter.Target = message.SelectTarget;
            ReloadColorimetricFunctionModels();
            FillValues();
        }

        public void Handle(ColorimetricFunctionChangedMessage message)
        {
            // A message for the function already shown is ignored, avoiding a rebuild that would
            // blank and refill the same rows.
            if (message.Function != Setting.Function)
            {
                Setting.Function = message.Function;
                ReloadColorimetricFunctionModels();
                FillValues();
            }
        }

        public void Handle(DensityColorChangedMessage message)
        {
            // The choice is stored even outside the density modes, so the next reload builds the
            // matching row names. In the density modes the row at index 0 is renamed in place
            // instead of rebuilding every row.
            Setting.DensityColor = message.DensityColor;
            if (IsWithDensity)
            {
                ValueItems[0].Name =
                    Setting.DensityColor == DensityColor.Auto ? "Density_Auto" : "Density_Spot";
                DeltaItems[0].Name =
                    Setting.DensityColor == DensityColor.Auto ? "DensityDiff_Auto" : "DensityDiff_Spot";
                FillValues();
            }
        }

        public void FullScreenChart()
        {
            ChartModel?.FullScreen();
        }

        public bool ShowDeltaChart
        {
            get => Setting.IsShowDelta;
            set
            {
                // The chart model is swapped and then refreshed, so the new chart shows the
                // current data at once.
                if (value != Setting.IsShowDelta)
                {
                    Setting.IsShowDelta = value;
                    ResetChartModel();
                    RefreshChart();
                }
            }
        }

        public bool IsAutoFitChart
        {
            get => Setting.IsAutoFitChart;
            set
            {
                if (value != Setting.IsAutoFitChart)
                {
                    Setting.IsAutoFitChart = value;
                    // ChartModel is null only before the first reload, and ResetChartModel applies
                    // the setting to whichever chart it picks.
                    if (ChartModel != null)
                    {
                        ChartModel.IsAutoFitAxes = value;
                    }
                }
            }
        }

        void SetTarget()
        {
            var targetSelection = Shell.GetFlyoutViewModel<TargetSelectionViewModel>();
            // The flyout opens with the current target preselected. Its library is filtered to
            // entries matching the current measurement condition, illuminant and observer.
            targetSelection.Standard = SampleAdapter.Target;
            targetSelection.ColorLibraryFilter = ColorLibrarySelectionFilter.CreateColorFilter(
                ColorSetting.MeasurementCondition,
                ColorSetting.Illuminant,
                ColorSetting.Observer
            );
            targetSelection.IsOpen = true;
        }
    }
}
