/*
 * Wraps one message-box button for binding. It carries the label, result and default/cancel flags,
 * plus a command that hands the button's result to the owning MessageBoxViewModel and closes it.
 */
using System.Windows.Input;
using Caliburn.Micro;
using Soldabex.ColorManager.Models;

namespace Soldabex.ColorManager.ViewModels.Dialogs
{
    public class MessageBoxButtonViewModel : IHaveDisplayName
    {
        public MessageBoxButtonViewModel(MessageBoxViewModel owner, string displayName, object result, bool isDefault,
            bool isCancel)
        {
            Owner = owner;
            Result = result;
            DisplayName = displayName;
            IsDefault = isDefault;
            IsCancel = isCancel;

            // Result is stored on the owner before TryClose, so it is already set when the dialog
            // closes; cancel buttons close with false, all others with true.
            Command = new RelayCommand(delegate
            {
                Owner.Result = result;
                Owner.TryClose(!IsCancel);
            });
        }

        internal MessageBoxViewModel Owner { get; set; }

        public object Result { get; set; }

        public ICommand Command { get; private set; }

        public bool IsDefault { get; set; }

        public bool IsCancel { get; set; }

        public string DisplayName { get; set; }
    }
}
