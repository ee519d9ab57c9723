/*
 * Base for option pages. Unlike BaseViewModel, it resolves the shell from the IoC container on
 * every access instead of holding an assigned one.
 */
using Caliburn.Micro;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;

namespace Soldabex.ColorManager.ViewModels
{
    abstract class OptionBaseViewModel : Screen, IOptionViewModel
    {

        protected IShell Shell { get { return IoC.Get<IShell>(); } }

        protected SystemConfig SystemConfig { get { return Shell.SystemConfig; } }

        protected ColorSetting ColorSetting { get { return SystemConfig.GetFunctionSetting<ColorSetting>(); } }

    }
}
