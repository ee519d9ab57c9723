/*
 * Lists the available UI languages and switches to the chosen one. The setter applies the culture
 * through LocalUtil, publishes a LanguageChangedMessage, and then asks whether to restart. The
 * starting value comes from the current UI culture and is assigned to the field directly, so
 * construction neither switches the language nor prompts.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    using System;
    using System.Globalization;
    using System.Windows;
    using Caliburn.Micro;
    using Core;
    using LanguageTrans;
    using Utility;
    using Application = System.Windows.Application;
    using static Utility.DialogHelper;
    using static LanguageTrans.S;

    /// <summary>
    /// Carries the newly chosen culture to subscribers of the event aggregator.
    /// </summary>
    public class LanguageChangedMessage
    {
        public CultureInfo Language;

        public LanguageChangedMessage(CultureInfo language)
        {
            Language = language;
        }
    }

    [BriefView(typeof(LanguageSettingViewModel), "Languages")]
    public sealed class LanguageSettingViewModel : PropertyChangedBase, IOptionViewModel
    {
        public string DisplayName => _("Languages");
        public IEventAggregator EventAggregator { get; set; }
        public CultureInfo[] Languages { get; }

        private CultureInfo _currentLanguage;
        public CultureInfo CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (Equals(value, _currentLanguage))
                    return;
                _currentLanguage = value;
                NotifyOfPropertyChange(() => CurrentLanguage);
                SwitchLanguage(_currentLanguage);
                AskUserToRestart();
            }
        }

        /// <summary>
        /// The setter does not await this method, so the property change finishes before the user
        /// answers. Yes starts a new instance and shuts this one down. No keeps the switched
        /// culture for the rest of this session.
        /// </summary>
        private async void AskUserToRestart()
        {
            var result =
                await AskUserYesNoAsync(_("RestartRequest"), _("NeedToRestart"));
            if (result == MessageBoxResult.Yes)
            {
                System.Windows.Forms.Application.Restart();
                Application.Current.Shutdown();
            }
        }

        public LanguageSettingViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            Languages = LocalUtil.Languages;

            _currentLanguage = CultureInfo.CurrentUICulture;
        }

        public void SwitchLanguage(CultureInfo culture)
        {
            LocalUtil.SwitchCulture(culture);
            // Publishing is queued for the UI thread and not awaited.
            EventAggregator.PublishOnUIThreadAsync(new LanguageChangedMessage(culture));
        }
    }
}
