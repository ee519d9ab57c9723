namespace BestMatchFunction
{
    /// <summary>
    /// Reflectance factors (0..1), one for each wavelength of Range.
    /// </summary>
    public class Spectrum
    {
        public Spectrum(WavelengthRange range)
        {
            Range = range;
            Data = new double[range.Count];
        }

        public WavelengthRange Range { get; }

        public double[] Data { get; }
    }
}
