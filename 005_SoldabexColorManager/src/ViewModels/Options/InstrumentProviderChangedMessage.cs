/*
 * Message object that carries an instrument provider path, given at construction and changeable
 * afterwards.
 */
namespace Soldabex.ColorManager.ViewModels.Options
{
    public class InstrumentProviderChangedMessage
    {
        public InstrumentProviderChangedMessage(string path)
        {
            InstrumentProviderPath = path;
        }

        public string InstrumentProviderPath { get; set; }
    }
}
