/*
 * Plain data holder that pairs a display title and description with a provider path.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    internal class InstrumentProviderInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
    }
}
