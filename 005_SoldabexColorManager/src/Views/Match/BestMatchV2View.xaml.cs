using MahApps.Metro.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Match
{
    /// <summary>
    /// BestMatchV2View.xaml 的交互逻辑
    /// </summary>
    public partial class BestMatchV2View : MetroWindow
    {
        

      
    }
}
