using System.Windows.Controls;

namespace Soldabex.ColorManager.Views.Db
{
    public partial class LchEditorView : UserControl
    {
    }
}
