using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Dialogs
{
    public partial class MessageBoxView : UserControl
    {
    }
}
