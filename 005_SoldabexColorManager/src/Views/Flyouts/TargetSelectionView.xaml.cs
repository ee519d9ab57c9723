using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Flyouts
{
    public partial class TargetSelectionView : UserControl
    {
    }
}
