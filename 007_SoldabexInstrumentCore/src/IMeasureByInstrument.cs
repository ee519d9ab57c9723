/*
 * Declares an event that passes a sample to its subscribers.
 */
using System;

namespace Soldabex.InstrumentCore {
	public interface IMeasureByInstrument {
		event EventHandler<Soldabex.DataCore.ISample> MeasurementResultReceived;
	}
}
