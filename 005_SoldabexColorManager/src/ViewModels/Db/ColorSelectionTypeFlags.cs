using System;

namespace Soldabex.ColorManager.ViewModels.Db
{
    /// <summary>Which values a library colour is selected by: its colour values, its densities, or both.</summary>
    [Flags]
    internal enum ColorSelectionTypeFlags
    {
        Color = 1,
        Density = 2
    }
}
