namespace Soldabex.ColorManager.Settings
{
    /// <summary>The values the colorimetric function shows.</summary>
    public enum ColorimetricFunction
    {
        Lab,
        Lch,
        Xyz,
        Yxy,
        DensityWithLab,
        DensityWithLch
    }
}
