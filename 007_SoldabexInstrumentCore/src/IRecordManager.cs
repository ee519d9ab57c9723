/*
 * Declares paged reads of standards and of the tests filed under each standard id, together with
 * writes, single deletions, and clears per standard or across the whole store.
 */
using System.Collections.Generic;
using Soldabex.DataCore;

namespace Soldabex.InstrumentCore {
	
	public interface IRecordManager {
		int TotalStandard { get; }

		int TotalTest { get; }

		int GetTestCount(int standardId);
		
		IStandard[] GetStandards(int startIndex, int count);

		ISample[] GetTests(int standardId, int startIndex, int count);

		void WriteStandard(IStandard standard);

		int WriteStandards(IEnumerable<IStandard> standards);

		void DeleteStandard(int standardId);
		
		void DeleteTest(int standardId, int testIndex);

		void ClearTestsOfStandard(int standardId);

		void ClearTests();

		void ClearRecords();
	}
}
