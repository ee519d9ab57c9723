using System.Collections.Generic;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    /// <summary>An editor of a sample property's settings (as the sample list setting stores them).</summary>
    internal interface ISamplePropertySettingViewModel
    {
        IDictionary<string, object> PropertySetting { get; set; }

        bool IsModified { get; set; }
    }
}
