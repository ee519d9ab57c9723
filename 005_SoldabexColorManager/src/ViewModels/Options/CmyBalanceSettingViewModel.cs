/*
 * Keeps one stored balance value for an options page within a 0.01 to 0.99 range, with steps of
 * 0.01. Accepted values go straight into the setting object that OnInitialize fetches from
 * SystemConfig.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    using System;
    using Utility;
    using static LanguageTrans.S;

    internal class CmyBalanceSettingViewModel : OptionBaseViewModel
    {
        public override string DisplayName => _(nameof(CmyBalanceSettingViewModel));

        public double Minimum { get; private set; } = 0.01;
        public double Maximum { get; private set; } = 0.99;
        public double Interval { get; private set; } = 0.01;

        private Settings.CmyBalanceSetting Setting { get; set; }

        /// <summary>
        /// Setting is assigned only in OnInitialize, so Balance must not be read or set before
        /// initialization has run.
        /// </summary>
        public double Balance
        {
            get => Setting.Balance;
            set
            {
                // An out-of-range value such as 1.0 throws instead of being clamped. An unchanged
                // value returns early, so no change notification is raised.
                if (value < Minimum || value > Maximum)
                    throw new ArgumentOutOfRangeException(nameof(value), _("CmyBalanceMustBetween$0$And$1$", Minimum, Maximum));
                if (value.Equals(Setting.Balance))
                    return;
                Setting.Balance = value;
                NotifyOfPropertyChange();
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Setting = SystemConfig.GetFunctionSetting<Settings.CmyBalanceSetting>();
        }
    }
}
