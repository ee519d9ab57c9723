using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Functions
{
    public partial class ContrastView : UserControl
    {
    }
}
