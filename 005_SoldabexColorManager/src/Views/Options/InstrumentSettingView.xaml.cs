using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Options
{
    /// <summary>
    /// InstrumentSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class InstrumentSettingView : UserControl
    {
        
       
    }
}
