/*
 * Drives a LiveCharts row chart of three bars, coloured cyan, magenta and yellow. Each bar is
 * bound to one ObservableValue, so assigning the Value of C, M or Y redraws its bar without
 * rebuilding the series. A dashed green axis section marks a band centred on zero. SetBalance
 * rescales the band and the axis limits together, so the band always fills the middle half of the
 * axis.
 */
using System;
using System.Windows.Media;
using Caliburn.Micro;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    internal class CmyBalanceChartModel : PropertyChangedBase
    {
        public CmyBalanceChartModel()
        {
            // These same instances go into the series below, so the chart and the C, M and Y
            // properties share them.
            C = new ObservableValue(0);
            M = new ObservableValue(0);
            Y = new ObservableValue(0);

            SeriesCollection = new SeriesCollection
            {
                new RowSeries {Title = "C", Values = new ChartValues<ObservableValue>{C}, Fill = Brushes.Cyan},
                new RowSeries {Title = "M", Values = new ChartValues<ObservableValue>{M}, Fill = Brushes.Magenta},
                new RowSeries {Title = "Y", Values = new ChartValues<ObservableValue>{Y}, Fill = Brushes.Yellow},
            };

            Formatter = value => value.ToString("F2");
            Sections = new SectionsCollection
            {
                new AxisSection
                {
                    // The band starts at Value and extends by SectionWidth. So -0.5 with width 1
                    // spans -0.5 to 0.5, which matches SetBalance(0.5) and the default limits of
                    // -1 and 1.
                    Value = -0.5,
                    SectionWidth = 1,
                    Stroke = Brushes.Green,
                    Opacity = .5,
                    StrokeThickness = 1,
                    StrokeDashArray = new DoubleCollection { 3, 1 }
                }
            };
        }

        public SeriesCollection SeriesCollection { get; }

        public Func<double, string> Formatter { get; }

        public SectionsCollection Sections { get; }

        double _minValue = -1;

        public double MinValue
        {
            get { return _minValue; }
            set
            {
                if (value.Equals(_minValue))
                    return;
                _minValue = value;
                NotifyOfPropertyChange(() => MinValue);
            }
        }

        double _maxValue = 1;

        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (value.Equals(_maxValue))
                    return;
                _maxValue = value;
                NotifyOfPropertyChange(() => MaxValue);
            }
        }


        public ObservableValue C { get; }

        public ObservableValue M { get; }

        public ObservableValue Y { get; }

        /// <summary>
        /// For balance 0.3 the axis runs from -0.6 to 0.6 and the band from -0.3 to 0.3. MinValue
        /// and MaxValue notify the view, while the section is changed directly on the chart object.
        /// </summary>
        public void SetBalance(double balance)
        {
            MinValue = -balance * 2;
            MaxValue = balance * 2;
            Sections[0].Value = -balance;
            Sections[0].SectionWidth = balance * 2;
        }
    }
}
