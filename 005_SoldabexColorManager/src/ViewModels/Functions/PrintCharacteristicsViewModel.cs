/*
 * Builds a print-characteristic curve: tone values measured at a series of steps, plotted against
 * a dashed line of target tone values. A run starts at the top step, whose reading becomes the
 * solid. Each later reading is stored under the step the chart's current target points to,
 * converted to a tone value against the paper white and the solid, and inserted into the
 * measurement series in step order; the target then moves to the next step. A paper-white change
 * restarts the run, while a density color change recomputes every stored tint without remeasuring.
 * Density color, formula and Yule-Nielsen factors come from the tone-value function setting, not
 * this function's own setting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Caliburn.Micro;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.Communication;
using Soldabex.DataCore;
using Soldabex.Density;
using Soldabex.LanguageTrans;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.ViewModels.Charts;


namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(PrintCharacteristicsViewModel), Icon = "PackIconMaterial,ChartAreaSpline")]
    class PrintCharacteristicsViewModel : FunctionViewModel<PrintCharacteristicsSetting>,
                                          IHandleMeasurement,
                                          IHandle<PaperWhiteBaseChangedMessage>,
                                          IHandle<DensityColorChangedMessage>,
                                          IHandle<MeasurementResultMessage>
    {
        #region Overrides of FunctionViewModel

        public override string DisplayName
        {
            get { return S._(nameof(PrintCharacteristicsViewModel)); }
        }

        /// <summary>
        /// Paper-white reading that every tone value is relative to; while it is null, measurements
        /// are refused or dropped.
        /// </summary>
        ISample WhiteBase { get; set; }
        DensityModel _solidColor;
        public DensityModel SolidColor
        {
            get { return _solidColor; }
            set
            {
                if (Equals(value, _solidColor))
                {
                    return;
                }
                _solidColor = value;
                NotifyOfPropertyChange(() => SolidColor);
            }
        }

        /// <summary>
        /// Read from the system configuration on every access, so a density color changed there, or
        /// through DensityColorChangedMessage, is seen here at once.
        /// </summary>
        ToneValueSetting ToneValueSetting => SystemConfig.GetFunctionSetting<ToneValueSetting>();

        protected override void OnInitialize()
        {
            Shortcuts = new IButtonModel[]
            {
                new SetDensityColorButtonModel(Shell, () => ToneValueSetting.DensityColor, ColorListType.AllColors),
                new MeasurePaperWhiteButtonModel(Shell)
            };
            // The chart model must exist before Restart, which clears it and sets its target.
            // SetStep builds the target line and the axis labels from the configured step.
            ChartModel=new PrintCharacteristicsChartModel();
            ChartModel.SetStep(Setting.ToneValueStep);
            Restart();
            base.OnInitialize();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Takes the current paper white from the work context on each activation, without
            // restarting, then redraws from the stored tints.
            WhiteBase = WorkContext.PaperWhite;
            RefreshDisplay();
        }

        void RefreshDisplay()
        {
            // The measurement series is rebuilt from TintColors, starting at the fixed origin of
            // step 0, so the tone values follow the current density color.
            ChartModel.Clear();
            if (SolidColor != null)
            {
                // The solid adopts the current density color, so tone values are computed on the
                // selected channel.
                SolidColor.DensityColor = ToneValueSetting.DensityColor;
                SolidColor.Refresh();
            }
            ChartModel.MeasurementSeries.Values.Add(new ScatterPoint(0, 0));
            foreach (var pair in TintColors)
            {
                var valueOfChart = DensityHelper.CalculateToneValue(ColorSetting,
                                                                    WhiteBase,
                                                                    SolidColor.Sample,
                                                                    pair.Value,
                                                                    SolidColor.DensityColor,
                                                                    ToneValueSetting.ToneValueFormula,
                                                                    ToneValueSetting.YuleNielsenFactors);
                // TintColors also holds the solid under the top step, so that point is recomputed
                // as well. Dictionary order is not relied on: each point goes after every point
                // whose X is not greater than its step, which keeps the series sorted.
                var index = 0;
                foreach (ScatterPoint point in ChartModel.MeasurementSeries.Values)
                {
                    if (point.X > pair.Key)
                    {
                        break;
                    }
                    index++;
                }
                ChartModel.MeasurementSeries.Values.Insert(index, new ScatterPoint(pair.Key, valueOfChart));
            }
        }

        public async void DoMeasurement()
        {
            if (WhiteBase == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, S._("PleaseMeasurePaper"));
                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }
            var sample = await Shell.DoMeasurement(Shell);
            if (sample == null)
            {
                return;
            }
            Handle(new MeasurementResultMessage(sample, MeasurementResultSource.PC));
        }

        /// <summary>
        /// Readings from the PC and from the instrument's button; without paper white they are dropped.
        /// </summary>
        public void Handle(MeasurementResultMessage message)
        {
            // The density model pairs the reading with the paper white; if this reading starts a
            // run, it becomes the solid.
            var sample = message.Result;
            if (WhiteBase == null)
            {
                return;
            }
            var result = new DensityModel(ColorSetting, sample, WhiteBase);
            // Until the solid is measured, a reading is taken at the top step, wherever the target
            // was dragged.
            if (SolidColor == null)
                ChartModel.CurrentToneValueTarget = Setting.ToneValueCount;
            // While it is being dragged the target can be fractional; the cast truncates it to a
            // step, so 3.7 becomes 3.
            var toneValue = (int)ChartModel.CurrentToneValueTarget;
            // A reading at the top step restarts the run: earlier tints are dropped and this
            // reading becomes the new solid, so its tone value is computed against itself.
            if (toneValue == Setting.ToneValueCount)
            {
                Restart();
                SolidColor = result;
                SolidColor.DensityColor = ToneValueSetting.DensityColor;
            }
            var valueOfChart = DensityHelper.CalculateToneValue(ColorSetting,
                                                                WhiteBase,
                                                                SolidColor.Sample,
                                                                result.Sample,
                                                                SolidColor.DensityColor,
                                                                ToneValueSetting.ToneValueFormula,
                                                                ToneValueSetting.YuleNielsenFactors);
            //Order ChartModel.MeasurementSeries by x asc
            int insertIndex = 0;
            // Counts the points whose X is not greater than the step, so insertIndex lands after
            // any existing point for that step. Example: X values 0, 2, 5 with step 2 give
            // insertIndex 2; the check below finds X 2 at index 1, removes it and inserts at 1.
            foreach (ScatterPoint point in ChartModel.MeasurementSeries.Values)
            {
                if (point.X > toneValue)
                {
                    break;
                }
                insertIndex++;
            }
            // A step measured again replaces its earlier point, as it replaces its tint.
            if (insertIndex > 0 && ((ScatterPoint)ChartModel.MeasurementSeries.Values[insertIndex - 1]).X == toneValue)
                ChartModel.MeasurementSeries.Values.RemoveAt(--insertIndex);
            ChartModel.MeasurementSeries.Values.Insert(insertIndex, new ScatterPoint(toneValue, valueOfChart));
            // Replaces any earlier tint at this step, so RefreshDisplay recomputes from the latest
            // reading.
            TintColors[toneValue] = sample;
            // Moving on after each reading lets the steps be measured in sequence; from the top
            // step the target wraps to step 1.
            NavigateNext();
            // Navigation is enabled once TintColors is non-empty, which the first reading (the
            // solid) makes true.
            NotifyOfPropertyChange(() => CanNavigateNext);
            NotifyOfPropertyChange(() => CanNavigatePrevious);
        }
        #endregion

        #region Implementation of IHandle<PaperWhiteBaseChangedMessage>

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            // A null paper white keeps measurement blocked until a new one arrives. In both cases
            // Restart discards the tone values taken against the old paper.
            if (message.PaperWhite == null)
            {
                WhiteBase = null;
            }
            else
            {
                WhiteBase = message.PaperWhite;
            }
            Restart();
        }

        #endregion

        public void Restart()
        {
            // Clearing SolidColor makes Handle force the next reading onto the top step.
            SolidColor = null;
            TintColors.Clear();
            ChartModel.Clear();
            // Step 0 is always the origin (0, 0), the start of every curve.
            ChartModel.MeasurementSeries.Values.Add(new ScatterPoint(0,0));
            // The top step is the solid, so a fresh run starts there, and the steps cannot be left
            // until it is measured.
            ChartModel.CurrentToneValueTarget = Setting.ToneValueCount;
            NotifyOfPropertyChange(() => CanNavigateNext);
            NotifyOfPropertyChange(() => CanNavigatePrevious);
        }

        #region Chart

        public PrintCharacteristicsChartModel ChartModel { get; set; }
        
        public void NavigateNext()
        {
            // The target is truncated before stepping, and stepping past ToneValueCount wraps to
            // 1, skipping the origin at 0. With 10 steps, 10 goes to 1.
            var nextTarget = (int)(ChartModel.CurrentToneValueTarget + 1);
            if (nextTarget > Setting.ToneValueCount)
            {
                nextTarget = 1;
            }
            ChartModel.CurrentToneValueTarget = nextTarget;
        }
        public bool CanNavigateNext => TintColors.Count > 0;
        public void NavigatePrevious()
        {
            // Stepping below 1 wraps to the top step, so 1 goes to ToneValueCount.
            var nextTarget = ChartModel.CurrentToneValueTarget - 1;
            if (nextTarget <= 0)
            {
                nextTarget = Setting.ToneValueCount;
            }
            ChartModel.CurrentToneValueTarget = nextTarget;
        }
        public bool CanNavigatePrevious => TintColors.Count > 0;

        #endregion

        #region Memory

        /// <summary>
        /// Readings keyed by step index; the top step holds the solid.
        /// </summary>
        public Dictionary<int, ISample> TintColors { get; } = new Dictionary<int, ISample>();

        #endregion

        #region Implementation of IHandle<DensityColorChangedMessage>

        public void Handle(DensityColorChangedMessage message)
        {
            // Writes to the shared tone-value setting, so the choice is kept there, then
            // recomputes every point.
            ToneValueSetting.DensityColor = message.DensityColor;
            RefreshDisplay();
        }

        #endregion
    }

    /// <summary>
    /// Holds the two chart series and the current target step. Point X values are step indices; the
    /// target line holds fractions of 1 at each step.
    /// </summary>
    class PrintCharacteristicsChartModel : PropertyChangedBase
    {
        public PrintCharacteristicsChartModel()
        {
            // Y-axis values are formatted as a percent with one decimal, so 0.5 becomes "50.0%".
            LabelFormatter = v => v.ToString("P1");
            // Default labels for ten-percent steps; SetStep replaces them.
            Labels = new ObservableCollection<string>
            {
                "0",
                "10%",
                "20%",
                "30%",
                "40%",
                "50%",
                "60%",
                "70%",
                "80%",
                "90%",
                "100%"
            };
            TargetSeries = new LineSeries
            {
                Title = S._("ToneValueTargets"),
                PointGeometry = DefaultGeometries.None,
                Values = new ChartValues<double>(),
                DataLabels = false,
                Stroke = Brushes.DarkGray,
                StrokeDashArray = new DoubleCollection {2}
            };
            MeasurementSeries = new LineSeries
            {
                Title = S._("ToneValueMeasurements"),
                PointGeometry = DefaultGeometries.Circle,
                Values = new ChartValues<ScatterPoint>()
            };
            SeriesCollection = new SeriesCollection { TargetSeries, MeasurementSeries };
        }

        public Series TargetSeries { get; }

        public Series MeasurementSeries { get; }

        public SeriesCollection SeriesCollection { get; }

        public System.Func<double, string> LabelFormatter { get; }

        public ObservableCollection<string> Labels { get; }

        private double _currentToneValueTarget;
        public double CurrentToneValueTarget
        {
            get { return _currentToneValueTarget; }
            set
            {
                if (value.Equals(_currentToneValueTarget))
                {
                    return;
                }
                _currentToneValueTarget = value;
                NotifyOfPropertyChange(() => CurrentToneValueTarget);
            }
        }

        public void SetStep(double tvStep)
        {
            TargetSeries.Values.Clear();
            Labels.Clear();
            // Example: tvStep 0.1 gives stepPercentage 10 and stepCount 10, so labels run from 0
            // to 100% and target values are 0, 0.1, … 1.0. A tvStep of 0.25 gives four steps.
            var stepPercentage = (int)(tvStep * 100);
            var stepCount = 100 / stepPercentage;
            Labels.Add("0");
            for (var i = 1; i <= stepCount; i++)
            {
                Labels.Add($"{i * stepPercentage}%");
            }
            for (int i = 0; i <= stepCount; i++)
            {
                TargetSeries.Values.Add(i * stepPercentage * 0.01);
            }
            // The target starts at the top step, where the solid is measured.
            CurrentToneValueTarget = stepCount;
        }

        public void Clear()
        {
            MeasurementSeries.Values.Clear();
        }

        public void OnPreviewMouseUp(object view)
        {
            // On release, a dragged target snaps to the nearest step, and step 0 maps to 1 because
            // step 0 is the fixed origin: 2.6 becomes 3, and 0.4 becomes 1.
            var roundResult = (int)System.Math.Round(CurrentToneValueTarget);
            CurrentToneValueTarget = roundResult == 0 ? 1 : roundResult;
        }
    }
}
