/*
 * Adds a paper-white reference to function screens whose settings can choose a white base. The
 * reference is cleared or filled each time the screen activates.
 */
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore;
using Soldabex.DataCore.Extensions;

namespace Soldabex.ColorManager.ViewModels
{
    abstract class WhiteBaseCustomizableFunctionViewModel<TFunctionSetting> : FunctionViewModel<TFunctionSetting> where TFunctionSetting : Core.IFunctionSetting, IWhiteBaseSetting
    {
        /// <summary>
        /// Customized uses this function's own IsPaperWhiteBase. Any other global choice counts as
        /// paper white only when it is MinusPaper.
        /// </summary>
        internal bool IsPaperWhiteBase => ColorSetting.DensityWhiteBase == DensityWhiteBase.Customized ? Setting.IsPaperWhiteBase : (ColorSetting.DensityWhiteBase == DensityWhiteBase.MinusPaper);
        
        private ISample _paperWhite;
        public virtual ISample PaperWhite {
            get => _paperWhite;
            set
            {
                if (Equals(value, _paperWhite)) return;
                _paperWhite = value;
                NotifyOfPropertyChange(nameof(PaperWhite));
            }
        }
        protected override void OnActivate()
        {
            base.OnActivate();
            if (!IsPaperWhiteBase)
            {
                PaperWhite = null;
            }
            else
            {
                // A paper white that is already set is kept; only a missing one is taken from the
                // shared WorkContext.
                if (PaperWhite == null)
                    PaperWhite = WorkContext.PaperWhite;
            }
        }
    }
}
