/*
 * Builds scatter charts of a colour difference on top of TriaxialChartViewModel, which gets the
 * axis titles and ranges. Each chart holds a fixed blue diamond at (0, 0) for the standard and a
 * green circle series for the sample, fed from DeltaXyPoints or DeltaZPoints. SetDelta refills
 * those two collections and refits the axes when auto-fit is on. Each sealed subclass only fixes
 * the titles, the ranges and the smallest separator step for one colour space.
 */
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using Soldabex.DataCore.Models;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Charts
{
    /// <summary>
    /// Plots the difference of the sample to the standard: the standard sits at the origin of both
    /// charts, the delta's X and Y go to the x/y chart and its Z to the z chart.
    /// </summary>
    internal class ColorDiffChartViewModel : TriaxialChartViewModel
    {
        /// <summary>
        /// Holds at most one point, the delta's X and Y, because SetDelta clears it before adding.
        /// </summary>
        public ChartValues<ScatterPoint> DeltaXyPoints { get; } = new ChartValues<ScatterPoint>();
        /// <summary>
        /// Holds at most one point at x = 0, with the delta's Z as its height.
        /// </summary>
        public ChartValues<ScatterPoint> DeltaZPoints { get; } = new ChartValues<ScatterPoint>();

        /// <summary>
        /// The four series are added before the separator steps are set and the axes fitted, so the
        /// first fit runs with every series in place.
        /// </summary>
        public ColorDiffChartViewModel(string[] titles, double[] ranges, double minSeparatorStep) : base(titles, ranges)
        {
            XyChartSeriesCollection.Add(CreateSeries(DefaultGeometries.Diamond, Brushes.Blue, S._("Standard"),
                new ChartValues<ScatterPoint> { new ScatterPoint(0, 0) }, "XyLabelPoint"));
            XyChartSeriesCollection.Add(CreateSeries(DefaultGeometries.Circle, Brushes.LawnGreen, S._("Sample"),
                DeltaXyPoints, "XyLabelPoint"));
            ZChartSeriesCollection.Add(CreateSeries(DefaultGeometries.Diamond, Brushes.Blue, S._("Standard"),
                new ChartValues<ScatterPoint> { new ScatterPoint(0, 0) }, "ZLabelPoint"));
            ZChartSeriesCollection.Add(CreateSeries(DefaultGeometries.Circle, Brushes.LawnGreen, S._("Sample"),
                DeltaZPoints, "ZLabelPoint"));
            AxisXMinSeparatorStep = minSeparatorStep;
            AxisYMinSeparatorStep = minSeparatorStep;
            AxisZMinSeparatorStep = minSeparatorStep;
            AutoFitXyAxes();
            AutoFitZAxis();
        }

        private static ScatterSeries CreateSeries(Geometry geometry, Brush fill, string title, IChartValues values,
            string labelPoint)
        {
            var series = new ScatterSeries { PointGeometry = geometry, Fill = fill, Title = title, Values = values };
            // The label text comes from a binding to the named property (XyLabelPoint or
            // ZLabelPoint), resolved against the series' data context rather than passed in here.
            series.SetBinding(Series.LabelPointProperty, labelPoint);
            return series;
        }

        /// <summary>
        /// Replaces the plotted delta; null leaves only the standard. Refits like ColorChartViewModel.
        /// </summary>
        public void SetDelta(ITriaxialPoint delta)
        {
            // Both collections are cleared first, so a null delta leaves only the standard at the
            // origin, and repeated calls never stack points.
            DeltaXyPoints.Clear();
            DeltaZPoints.Clear();
            if (delta != null)
            {
                DeltaXyPoints.Add(new ScatterPoint(delta.X, delta.Y));
                // On the z chart x stays 0 and Z is plotted on y, matching the standard's (0, 0).
                DeltaZPoints.Add(new ScatterPoint(0, delta.Z));
            }
            // With auto-fit off, the axes are left as they are.
            if (IsAutoFitAxes)
            {
                AutoFitXyAxes();
                AutoFitZAxis();
            }
        }
    }

    /// <summary>
    /// The axes follow ColorimetricViewModel.GetDeltaColor: the 2nd and 3rd differences on x/y, the 1st on z.
    /// </summary>
    internal sealed class DeltaLabChartViewModel : ColorDiffChartViewModel
    {
        /// <summary>
        /// Titles run x, y, z: Δa* and Δb* go on the x/y chart and ΔL* on the z chart. All six
        /// bounds are ±100, with a 0.01 step.
        /// </summary>
        public DeltaLabChartViewModel() : base(new[] { "Δa*", "Δb*", "ΔL*" },
            new[] { -100.0, 100, -100, 100, -100, 100 }, 0.01)
        {
        }
    }

    internal sealed class DeltaLchChartViewModel : ColorDiffChartViewModel
    {
        public DeltaLchChartViewModel() : base(new[] { "ΔC*", "ΔH*", "ΔL*" },
            new[] { -100.0, 100, -100, 100, -100, 100 }, 0.01)
        {
        }
    }

    internal sealed class DeltaXyzChartViewModel : ColorDiffChartViewModel
    {
        /// <summary>
        /// The z chart carries ΔX, and the x/y chart carries ΔY and ΔZ.
        /// </summary>
        public DeltaXyzChartViewModel() : base(new[] { "ΔY", "ΔZ", "ΔX" },
            new[] { -100.0, 100, -100, 100, -100, 100 }, 0.01)
        {
        }
    }

    internal sealed class DeltaYxyChartViewModel : ColorDiffChartViewModel
    {
        /// <summary>
        /// Chromaticity differences are small, so x and y get ±1 with a 0.0001 step, while ΔY on z
        /// keeps ±100.
        /// </summary>
        public DeltaYxyChartViewModel() : base(new[] { "Δx", "Δy", "ΔY" },
            new[] { -1.0, 1, -1, 1, -100, 100 }, 0.0001)
        {
        }
    }
}
