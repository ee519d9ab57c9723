using LiveCharts.Wpf;

namespace Soldabex.ColorManager.ViewModels.Charts
{
    /// <summary>
    /// A visual element sized in chart units rather than pixels, so it stretches and pans with the
    /// axes (TriaxialChartViewModel's background image).
    /// </summary>
    internal class MyVisualElement : VisualElement
    {
        public double WidthByUnits { get; set; }

        public double HeightByUnits { get; set; }
    }
}
