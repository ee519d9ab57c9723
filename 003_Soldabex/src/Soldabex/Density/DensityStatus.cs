namespace Soldabex.Density
{
	/// <summary>
	/// ISO density status; ISO_T is 0 and therefore the default.
	/// </summary>
	public enum DensityStatus
	{
		ISO_T,
		ISO_E,
		ISO_I,
		ISO_A
	}
}
