namespace BestMatchFunction
{
    /// <summary>
    /// Wavelengths from Start to End nm (both included) in steps of Step nm.
    /// </summary>
    public class WavelengthRange
    {
        public WavelengthRange(int start, int end, int step)
        {
            Start = start;
            End = end;
            Step = step;
        }

        public int Start { get; }

        public int End { get; }

        public int Step { get; }

        public int Count => (End - Start) / Step + 1;
    }
}
