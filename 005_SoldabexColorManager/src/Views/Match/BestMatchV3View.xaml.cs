using MahApps.Metro.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Match
{
    /// <summary>
    /// BestMatchV3View.xaml 的交互逻辑
    /// </summary>
    public partial class BestMatchV3View : MetroWindow
    {
        
    }
}
