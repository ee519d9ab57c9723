/*
 * Flyout for choosing a trapping formula: each real change of SelectedFormula raises
 * PropertyChanged and then publishes a TrappingFormulaChangedMessage with the new formula on the
 * UI thread.
 */
using Caliburn.Micro;
using MahApps.Metro.Controls;
using Soldabex.ColorManager.Settings;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Flyouts
{
    internal class TrappingFormulaChangedMessage
    {
        public TrappingFormula TrappingFormula { get; set; }
        public TrappingFormulaChangedMessage(TrappingFormula trappingFormula)
        {
            TrappingFormula = trappingFormula;
        }
    }
    internal sealed class TrappingSettingViewModel : FlyoutBaseViewModel
    {
        private TrappingFormula _selectedFormula;

        public TrappingSettingViewModel()
        {
            DisplayName = S._("TrappingFormulaSetting");
            Position = Position.Right;
        }

        public TrappingFormula SelectedFormula
        {
            get { return _selectedFormula; }
            set
            {
                // Selecting the current formula again returns here, so no duplicate message is
                // published.
                if (value == _selectedFormula)
                    return;
                _selectedFormula = value;
                NotifyOfPropertyChange(nameof(SelectedFormula));
                // The message is sent after the field is updated, so a subscriber reading
                // SelectedFormula sees the new value.
                EventAggregator.PublishOnUIThread(new TrappingFormulaChangedMessage(value));
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }
    }
}
