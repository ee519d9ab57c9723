using System.Windows.Controls;
using Caliburn.Micro;
using MahApps.Metro.Controls;

namespace Soldabex.ColorManager.Views.Db
{
    /// <summary>
    /// ColorInputView.xaml 的交互逻辑
    /// </summary>
    public partial class ColorInputView : MetroWindow
    {
    }
}
