using Soldabex.Color;

namespace BestMatchFunction
{
    /// <summary>
    /// The colour values of one sheet row: its spectrum or its Yxy, null when the sheet has no such columns.
    /// </summary>
    public class ColorData
    {
        public Spectrum Spectrum { get; set; }

        public CIEYxy Yxy { get; set; }
    }
}
