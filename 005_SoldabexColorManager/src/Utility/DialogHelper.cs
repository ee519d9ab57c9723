/*
 * Gives screens one static place to show dialogs. Most calls go through
 * MessageBoxViewModel.ShowMessageBoxAsync with a fixed button set and image. ShowDialogAsync hands
 * any view model to the window manager taken from IoC. ShowProgressAsync opens a MahApps progress
 * dialog over the shell. Apart from the progress dialog, each returned task is already complete,
 * because the modal window is shown before Task.FromResult wraps the answer.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro.Controls.Dialogs;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.ViewModels.Dialogs;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.Utility
{
    /// <summary>
    /// The dialogs the screens show: message boxes, questions, progress (over the main window) and view models shown
    /// as modal windows.
    /// </summary>
    internal static class DialogHelper
    {
        /// <summary>
        /// The window manager's ShowDialog returns only when the window closes, and its nullable
        /// answer is wrapped in an already finished task.
        /// </summary>
        public static Task<bool?> ShowDialogAsync(object viewModel)
        {
            return Task.FromResult(IoC.Get<IWindowManager>().ShowDialog(viewModel));
        }

        /// <summary>
        /// The question image is kept whatever button set is asked for. No default result is
        /// passed, so the first button of the set becomes the default.
        /// </summary>
        public static Task<MessageBoxResult> ShowMessageBoxAsync(string title, string message, MessageBoxButton button)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, button, MessageBoxImage.Question);
        }

        /// <summary>
        /// A default that is neither OK nor Cancel falls back to OK. Cancel is the last button, so
        /// it is also what closing the window answers.
        /// </summary>
        public static Task<MessageBoxResult> AskUserOkCancelAsync(string title, string message, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, MessageBoxButton.OKCancel, MessageBoxImage.Question, null, defaultResult);
        }

        /// <summary>
        /// No is the last button of the pair, so closing the window answers No.
        /// </summary>
        public static Task<MessageBoxResult> AskUserYesNoAsync(string title, string message, MessageBoxResult defaultResult = MessageBoxResult.Yes)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, MessageBoxButton.YesNo, MessageBoxImage.Question, null, defaultResult);
        }

        /// <summary>OK, Skip (answered as No) or Cancel.</summary>
        public static Task<MessageBoxResult> AskOkSkipCancel(string title, string message)
        {
            // Skip returns No, which keeps it apart from Cancel. The Cancel button's result is
            // what closing the window answers.
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, new[]
            {
                new MessageBoxButton<MessageBoxResult>(S._("s_Ok"), MessageBoxResult.OK, true),
                new MessageBoxButton<MessageBoxResult>(S._("s_Skip"), MessageBoxResult.No),
                new MessageBoxButton<MessageBoxResult>(S._("s_Cancel"), MessageBoxResult.Cancel, false, true)
            }, MessageBoxImage.Question);
        }

        public static Task ShowInfoAsync(string title, string message, string helpText = null)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, MessageBoxButton.OK, MessageBoxImage.Information, helpText);
        }

        public static Task ShowWarningAsync(string title, string message)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// The exception's full ToString text, not just its message, becomes the help text. Without
        /// an exception there is no help text.
        /// </summary>
        public static Task ShowErrorAsync(string title, string message, Exception ex = null)
        {
            return MessageBoxViewModel.ShowMessageBoxAsync(title, message, MessageBoxButton.OK, MessageBoxImage.Error, ex?.ToString());
        }

        public static Task ShowExceptionInfoDialogAsync(string title, Exception ex)
        {
            // ex must not be null, because its Message is read before the call.
            return ShowErrorAsync(title, ex.Message, ex);
        }

        /// <summary>A progress dialog over the main window.</summary>
        public static Task<ProgressDialogController> ShowProgressAsync(string title, string message)
        {
            // Unlike the other calls, this returns the coordinator's own task. The shell from IoC
            // is the dialog's context, which places the dialog over the main window.
            return DialogCoordinator.Instance.ShowProgressAsync(IoC.Get<IShell>(), title, message);
        }
    }
}
