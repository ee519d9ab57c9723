using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Options
{
    public partial class JobOptionsView : UserControl
    {
    }
}
