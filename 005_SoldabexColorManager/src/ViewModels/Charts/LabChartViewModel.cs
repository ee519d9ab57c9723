using System;

namespace Soldabex.ColorManager.ViewModels.Charts
{
    /// <summary>
    /// a*/b* on the x/y chart over the Lab colour disc, L* on the z chart.
    /// </summary>
    internal class LabChartViewModel : ColorChartViewModel
    {
        public LabChartViewModel() : base(
            new[] { "a*", "b*", "L*" },
            new[] { -128.0, 128, -128, 128, 0, 100 },
            color => color?.Lab == null ? null
                : new Tuple<double, double, double>(color.Lab.a, color.Lab.b, color.Lab.L),
            ColorDiagrams.CieLabDiagram)
        {
            XyLabelPoint = point => $"a*: {point.X:F2}, b*: {point.Y:F2}";
            ZLabelPoint = point => $"L*: {point.Y:F2}";
            AxisXMinSeparatorStep = 0.1;
            AxisYMinSeparatorStep = 0.1;
            AxisZMinSeparatorStep = 0.1;
            AutoFitXyAxes();
            AutoFitZAxis();
        }
    }

    /// <summary>
    /// The a*/b* plane read in polar form: the labels give chroma C* and hue angle h of a point.
    /// </summary>
    internal sealed class LchChartViewModel : LabChartViewModel
    {
        public LchChartViewModel()
        {
            XyLabelPoint = point =>
            {
                var h = Math.Atan2(point.Y, point.X) * 180 / Math.PI;
                return $"C*: {Math.Sqrt(point.X * point.X + point.Y * point.Y):F2}, h: {(h < 0 ? h + 360 : h):F2}";
            };
        }
    }
}
