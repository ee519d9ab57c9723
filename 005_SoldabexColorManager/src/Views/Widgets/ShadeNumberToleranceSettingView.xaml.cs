using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Widgets
{
    public partial class ShadeNumberToleranceSettingView : UserControl
    {
    }
}
