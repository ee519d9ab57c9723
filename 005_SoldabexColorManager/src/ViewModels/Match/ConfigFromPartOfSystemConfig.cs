/*
 * Reads the sample list and color settings from the shell's system configuration on every access,
 * and derives from them whether paper white is the density base.
 */
using System.Windows;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;

namespace Soldabex.ColorManager.ViewModels.Match
{
    class ConfigFromPartOfSystemConfig
    {
        protected IShell Shell;
        public SampleListSetting Setting => (SampleListSetting) Shell.SystemConfig.GetFunctionSetting(typeof (SampleListSetting));

        public ColorSetting ColorSetting
        {
            get { return Shell.SystemConfig.GetFunctionSetting<ColorSetting>(); }
        }

        public bool IsPaperWhiteBase
        {
            get
            {
                // Customized defers to the sample list's own flag; otherwise only MinusPaper gives
                // true.
                return (ColorSetting.DensityWhiteBase== DensityWhiteBase.Customized)
                       ? (Setting.IsPaperWhiteBase) : (ColorSetting.DensityWhiteBase == DensityWhiteBase.MinusPaper);
            }
        }
    }
}
