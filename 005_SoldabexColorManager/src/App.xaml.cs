using System.Windows;

namespace Soldabex.ColorManager
{
    public partial class App : Application
    {
    }
}
