using System.Windows.Controls;

namespace Soldabex.ColorManager.Views
{
    public partial class SelectBluetoothView : UserControl
    {
    }
}
