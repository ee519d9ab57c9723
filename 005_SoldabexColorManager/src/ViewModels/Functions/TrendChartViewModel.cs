/*
 * Backs a line chart of density values with a window of visible indices, an auto-fitted value axis
 * and an optional average line with a label. Chart elements are created in code and bound by
 * property name to this object's properties, so each setter raises a change notification. Every
 * change to Points re-runs AdjustAxes, which sets the index window, index interval and value
 * range. While the average line is visible, each change also recomputes Average, whose setter
 * moves the label. The density precision from the color setting chooses the decimals shown and the
 * value-axis step.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Caliburn.Micro;
using LiveCharts;
using LiveCharts.Wpf;
using Soldabex.ColorManager.Converters;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.ViewModels.Charts;
using Soldabex.LanguageTrans;


namespace Soldabex.ColorManager.ViewModels.Functions
{
    class TrendChartViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Label drawn at (MinimumIndex, Average): the left edge of the visible window, at the
        /// average's height.
        /// </summary>
        VisualElement AverageLabel { get; set; }

        public ChartValues<double> Points { get; private set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                {
                    return;
                }
                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public SeriesCollection SeriesCollection { get; set; }

        public SectionsCollection SectionsCollection { get; set; }

        public VisualElementsCollection VisualElements { get; set; }

        /// <summary>
        /// Points are indexed from 0 but labelled from 1, so index 0 shows "1".
        /// </summary>
        public Func<double, string> IndexLabelFormatter { get; } = a => ((int)a + 1).ToString();

        public TrendChartViewModel(ColorSetting colorSetting)
        {
            _colorSetting = colorSetting;
            Points = new ChartValues<double>();
            InitSeries(colorSetting);
            InitSections();
            InitVisualElements(colorSetting);
            DensityFormatter = d => d.ToString(colorSetting.DensityPrecisionFormat);
            Points.CollectionChanged += (sender, args) =>
            {
                AdjustAxes();
                // The average is only recomputed while the line is shown; showing it again
                // recomputes it.
                if (AverageLineVisible == Visibility.Visible)
                {
                    UpdateAverage();
                }
            };
        }

        void InitVisualElements(ColorSetting colorSetting)
        {
            var textBlock = new TextBlock
            {
                Padding = new Thickness(3),
                Margin = new Thickness(0, -3, 0, 0)
            };
            // The average is passed as the argument of the translated "Average$0$" text, with
            // three decimals at density precision 0 and four otherwise.
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Average))
            {
                Converter = new ValueConverter<double, string>
                    (
                     x => S._("Average$0$",
                              x.ToString((int)colorSetting.DensityPrecision == 0 ? "F3" : "F4"))
                     )
            });
            textBlock.SetResourceReference(TextBlock.BackgroundProperty, "GrayBrush1");
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, "WhiteBrush");
            AverageLabel = new VisualElement
            {
                UIElement = textBlock,
                VerticalAlignment = VerticalAlignment.Top
            };
            // The label and the average line share AverageLineVisible, so they appear and
            // disappear together.
            AverageLabel.SetBinding(UIElement.VisibilityProperty, nameof(AverageLineVisible));
            VisualElements = new VisualElementsCollection
            {
                AverageLabel
            };
        }

        void InitSections()
        {
            var averageLine = new AxisSection
            {
                StrokeThickness = 2,
                Stroke = Brushes.GreenYellow
            };
            // The section's value tracks Average, so the line is drawn at the mean of the points.
            averageLine.SetBinding(AxisSection.ValueProperty, new Binding(nameof(Average)));
            averageLine.SetBinding(UIElement.VisibilityProperty, nameof(AverageLineVisible));
            SectionsCollection = new SectionsCollection { averageLine };
        }

        void InitSeries(ColorSetting colorSetting)
        {
            var lineSeries = new LineSeries
            {
                Values = Points,
                StrokeThickness = 1
            };
            lineSeries.SetBinding(Series.TitleProperty, nameof(Title));
            // Point labels use the same precision rule as the average label.
            lineSeries.LabelPoint = point =>
            {
                return point.Y.ToString((int)colorSetting.DensityPrecision == 0 ? "F3" : "F4");
            };
            SeriesCollection = new SeriesCollection
            {
                lineSeries
            };
        }

        void UpdateAverage()
        {
            // An empty series averages to 0, avoiding Enumerable.Average, which throws on an empty
            // sequence.
            double average = Points.Count > 0
                         ? Points.Average()
                         : 0;
            Average = average;

        }

        private double _average;
        public double Average
        {
            get { return _average; }
            set
            {
                if (value.Equals(_average))
                {
                    return;
                }
                _average = value;
                NotifyOfPropertyChange(nameof(Average));
                // The label's Y follows the new average, so it sits on the line.
                AverageLabel.Y = value;
                // X takes MinimumIndex as it stands when Average changes; MinimumIndex moves it too.
                AverageLabel.X = MinimumIndex;
            }
        }

        /// <summary>
        /// Its default is Visibility.Visible, the enum's zero value, so the average line starts out
        /// shown.
        /// </summary>
        private Visibility _averageLineVisible;

        public Visibility AverageLineVisible
        {
            get { return _averageLineVisible; }
            set
            {
                if (value == _averageLineVisible)
                {
                    return;
                }
                _averageLineVisible = value;
                NotifyOfPropertyChange(nameof(AverageLineVisible));
                // Becoming visible recomputes the average, catching up on point changes made while
                // it was hidden.
                if (value == Visibility.Visible)
                    UpdateAverage();
            }
        }

        private double _minimumIndex;

        public double MinimumIndex
        {
            get { return _minimumIndex; }
            set
            {
                if (value.Equals(_minimumIndex))
                {
                    return;
                }
                _minimumIndex = value;
                NotifyOfPropertyChange(nameof(MinimumIndex));
                AverageLabel.X = value;
            }
        }

        /// <summary>
        /// The initial window of 0 to 9 and value range of 0 to 2 apply until the first point
        /// arrives.
        /// </summary>
        private double _maximumIndex = 9;

        public double MaximumIndex
        {
            get { return _maximumIndex; }
            set
            {
                if (value.Equals(_maximumIndex))
                {
                    return;
                }
                _maximumIndex = value;
                NotifyOfPropertyChange(nameof(MaximumIndex));
            }
        }

        private double _indexInterval = 1;

        public double IndexInterval
        {
            get { return _indexInterval; }
            set
            {
                if (value.Equals(_indexInterval))
                {
                    return;
                }
                _indexInterval = value;
                NotifyOfPropertyChange(nameof(IndexInterval));
            }
        }

        private double _valueAxisInterval = 0.1;

        public double ValueAxisInterval
        {
            get { return _valueAxisInterval; }
            set
            {
                if (value.Equals(_valueAxisInterval))
                {
                    return;
                }
                _valueAxisInterval = value;
                NotifyOfPropertyChange(nameof(ValueAxisInterval));
            }
        }

        private double _minimumValue;

        public double MinimumValue
        {
            get { return _minimumValue; }
            set

            {
                if (value.Equals(_minimumValue))
                {
                    return;
                }
                _minimumValue = value;
                NotifyOfPropertyChange(nameof(MinimumValue));
            }
        }

        private double _maximumValue = 2;

        public double MaximumValue
        {
            get { return _maximumValue; }
            set
            {
                if (value.Equals(_maximumValue))
                {
                    return;
                }
                _maximumValue = value;
                NotifyOfPropertyChange(nameof(MaximumValue));
            }
        }

        public Func<double, string> DensityFormatter { get; }

        private ColorSetting _colorSetting;
        /// <summary>
        /// Width of the visible index window once there are more than ten points.
        /// </summary>
        private int _maximumOfDisplayed = 10;

        public int MaximumOfDisplayed
        {
            get { return _maximumOfDisplayed; }
            set
            {
                if (value != _maximumOfDisplayed)
                {
                    _maximumOfDisplayed = value;
                    // A new value refits the window at once; this property raises no notification
                    // of its own.
                    AdjustAxes();
                }
            }
        }

        public void AdjustAxes()
        {
            // Up to ten points, the window is fixed at indices 0 to 9 with step 1. Beyond that, it
            // shows the last MaximumOfDisplayed points, or all of them when that covers the count.
            if (Points.Count > 10)
            {
                if (MaximumOfDisplayed < Points.Count)
                {
                    MinimumIndex = Points.Count - MaximumOfDisplayed;
                    MaximumIndex = Points.Count - 1;
                }
                else
                {
                    MinimumIndex = 0;
                    MaximumIndex = Points.Count - 1;
                }
                // Keeps the number of index labels near ten. With 25 points and MaximumOfDisplayed
                // 10, the window is 15 to 24 and the interval is (9+10)/10, truncated to 1. With
                // MaximumOfDisplayed 100, the window is 0 to 24 and the interval is (24+10)/10,
                // truncated to 3.
                IndexInterval = (int)((MaximumIndex - MinimumIndex + 10) / 10.0);

            }
            else
            {
                MinimumIndex = 0;
                MaximumIndex = 9;
                IndexInterval = 1;
            }

            // With no points, the value axis keeps its previous range.
            if (Points.Count > 0)
            {
                var max = Points.Max();
                var min = Points.Min();
                // The axis fit uses a step of 0.01 at density precision 0 and 0.001 otherwise; the
                // returned tuple holds minimum, maximum and interval in that order.
                var valueAxisInterval = (int)_colorSetting.DensityPrecision == 0 ? 0.01 : 0.001;
                var autoFitAxisRange = ChartHelper.GetAutoFitAxisRange(-6d,
                                                                       6d,
                                                                       valueAxisInterval,
                                                                       min,
                                                                       max);
                MinimumValue = autoFitAxisRange.Item1;
                MaximumValue = autoFitAxisRange.Item2;
                ValueAxisInterval = autoFitAxisRange.Item3;
            }
        }
    }
}
