using MahApps.Metro.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Match
{
    /// <summary>
    /// BestMatchView.xaml 的交互逻辑
    /// </summary>
    public partial class BestMatchView : MetroWindow
    {
      
    }
}
