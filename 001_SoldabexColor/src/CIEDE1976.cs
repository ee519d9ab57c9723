namespace Soldabex.Color
{
	using System.Runtime.CompilerServices;
	/// <summary>
	/// da and db are never assigned in this type, so they stay 0.
	/// </summary>
	public sealed class CIEDE1976 : ColorDiffFormulaBase
	{
		double da_;
		double db_;
		public double da
		{
			get
			{
				return da_;
			}
		}

		public double db
		{
			get
			{
				return db_;
			}
		}

	}
}
