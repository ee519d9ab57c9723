using Soldabex.ColorDb;

namespace Soldabex.ColorManager.ViewModels.Db
{
    /// <summary>
    /// Editor of one colour value: reading ColorValue builds the database row from the editor's fields,
    /// assigning one fills the fields from it.
    /// </summary>
    internal interface IColorValueEditorViewModel
    {
        ColorValue ColorValue { get; set; }
    }
}
