namespace Soldabex.ColorManager.ViewModels.Flyouts
{
    /// <summary>The density colours the density colour flyout offers: all of them, or Auto and Spot.</summary>
    public enum ColorListType
    {
        AllColors,
        AutoAndSpot
    }
}
