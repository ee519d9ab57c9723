/*
 * Holds the label, typed result value and default/cancel flags of one message-box button; the
 * constructor sets all four properties, and both flags stay false unless passed.
 */
namespace Soldabex.ColorManager.ViewModels.Dialogs
{
    /// <summary>
    /// 提供MessageBoxViewModel所需的封装按钮的参数
    /// </summary>
    public class MessageBoxButton<TResult>
    {
        public string DisplayName { get; set; }
        public TResult Result { get; set; }
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }

        public MessageBoxButton(string displayName, TResult result, bool isDefault = false, bool isCancel = false)
        {
            DisplayName = displayName;
            Result = result;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }
    }
}
