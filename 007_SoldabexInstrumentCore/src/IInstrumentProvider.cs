/*
 * Declares a named, described factory that creates instrument instances.
 */
namespace Soldabex.InstrumentCore {
	public interface IInstrumentProvider {
		IInstrument CreateInstrumentInstance();
		string DisplayName { get; }
		string Description { get; }
	}
}
