/*
 * Shows the program's modal message box through Caliburn's window manager and returns the result
 * of the button pressed. The standard-button overload maps a WPF MessageBoxButton to a list of
 * results, checks the default and passes translated buttons to the generic overload. The generic
 * overload builds one button view model per button and presets Result to the cancel button's
 * value. It then blocks in ShowDialog before wrapping Result in a finished task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Dialogs
{
    /// <summary>
    /// The program's message box: a title, a message with its image and help text, and a button per answer.
    /// </summary>
    public class MessageBoxViewModel : Screen
    {
        public MessageBoxViewModel(string title, string message, MessageBoxImage image, string helpText)
        {
            // The title becomes the Screen's DisplayName, which the window manager uses as the
            // window title.
            DisplayName = title;
            Message = message;
            Image = image;
            HelpText = helpText;
        }

        public string Message { get; }

        public MessageBoxImage Image { get; }

        public string HelpText { get; }

        /// <summary>
        /// ShowMessageBoxAsync fills this in order before the window is shown, and each button view
        /// model gets this box as its owner.
        /// </summary>
        public List<MessageBoxButtonViewModel> Buttons { get; } = new List<MessageBoxButtonViewModel>();

        /// <summary>The chosen button's result; closing the window otherwise answers as the cancel button.</summary>
        public object Result { get; set; }

        /// <summary>
        /// The keys cover every result the standard-button overload can produce, and each text is
        /// translated through S._ when a button is built.
        /// </summary>
        private static readonly Dictionary<MessageBoxResult, string> ButtonTexts = new Dictionary<MessageBoxResult, string>
        {
            { MessageBoxResult.OK, "s_Ok" }, { MessageBoxResult.Cancel, "s_Cancel" },
            { MessageBoxResult.Yes, "s_Yes" }, { MessageBoxResult.No, "s_No" }
        };

        public static Task<TResult> ShowMessageBoxAsync<TResult>(string title, string message,
            IEnumerable<MessageBoxButton<TResult>> buttons, MessageBoxImage image = MessageBoxImage.None, string helpText = null)
        {
            var viewModel = new MessageBoxViewModel(title, message, image, helpText);
            foreach (var button in buttons)
            {
                viewModel.Buttons.Add(new MessageBoxButtonViewModel(viewModel, button.DisplayName, button.Result, button.IsDefault, button.IsCancel));
                // Presetting Result makes closing the window without a button return the cancel
                // result. If several buttons are marked cancel, the last one counts.
                if (button.IsCancel)
                    viewModel.Result = button.Result;
            }
            IoC.Get<IWindowManager>().ShowDialog(viewModel);
            // ShowDialog has already returned here, so the task is complete when it is handed
            // back.
            return Task.FromResult((TResult)viewModel.Result);
        }

        public static Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButton button,
            MessageBoxImage image = MessageBoxImage.None, string helpText = null, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            // Any other button value, including OK, gets the single OK button.
            var results = button == MessageBoxButton.OKCancel ? new[] { MessageBoxResult.OK, MessageBoxResult.Cancel }
                : button == MessageBoxButton.YesNo ? new[] { MessageBoxResult.Yes, MessageBoxResult.No }
                : button == MessageBoxButton.YesNoCancel ? new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel }
                : new[] { MessageBoxResult.OK };
            // A default this set does not offer, including the None default, moves to the first
            // button. For example, YesNo asked with OK as default gives Yes.
            if (!results.Contains(defaultResult))
                defaultResult = results[0];
            // The last result becomes the cancel button: Cancel for OKCancel and YesNoCancel, No
            // for YesNo, and OK when OK is the only button.
            var cancelResult = results.Last();
            return ShowMessageBoxAsync(title, message,
                results.Select(x => new MessageBoxButton<MessageBoxResult>(S._(ButtonTexts[x]), x, x == defaultResult, x == cancelResult)),
                image, helpText);
        }
    }
}
