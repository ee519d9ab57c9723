/*
 * Declares four densitometer measurement conditions, each carrying a display description, and a
 * spectrophotometer interface that adds a settable measurement condition.
 */
using System.ComponentModel;

namespace Soldabex.InstrumentCore.Densitometer {
	public enum MeasurementCondition {
		[Description("M0(No)")]
		M0 = 0,
		[Description("M1(D50)")]
		M1 = 1,
		[Description("M2(UVC)")]
		M2 = 2,
		[Description("M3(Pol)")]
		M3 = 3
	}
}

namespace Soldabex.InstrumentCore {	
	public interface IDensitometer : ISpectrophotometer {
		Densitometer.MeasurementCondition MeasurementCondition { get; set; }
	}
}
