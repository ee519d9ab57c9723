namespace Soldabex.ColorManager.Settings
{
    /// <summary>
    /// What densities are measured against: absolute, minus the paper white, or as each function's own setting says.
    /// </summary>
    public enum DensityWhiteBase
    {
        Absolute,
        MinusPaper,
        Customized
    }

    /// <summary>A function setting that chooses for itself whether densities are taken minus the paper white.</summary>
    public interface IWhiteBaseSetting
    {
        bool IsPaperWhiteBase { get; set; }
    }
}
