/*
 * Hands out new Instrument objects through one shared provider, created lazily by GetInstance, and
 * gives the series name and description used for display.
 */
using Soldabex.InstrumentCore;

namespace Soldabex.YD50
{
    /// <summary>
    /// Class InstrumentProvider. PTS45仪器的源.
    /// </summary>
    public class InstrumentProvider : IInstrumentProvider
    {
        static InstrumentProvider _instance;

        public static IInstrumentProvider GetInstance()
        {
            return _instance ?? (_instance = new InstrumentProvider());
        }

        private InstrumentProvider() { }

        public IInstrument CreateInstrumentInstance()
        {
            // Each call returns a new Instrument that is not yet open, so the caller must call
            // Open on it.
            return new Instrument();
        }

        public string DisplayName
        {
            get { return "PTS45"; }
        }

        public string Description
        {
            get { return "PTS45 Series"; }
        }
    }
}
