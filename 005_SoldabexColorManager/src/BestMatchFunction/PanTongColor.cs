using Soldabex.Color;

namespace BestMatchFunction
{
    /// <summary>
    /// One colour imported from a sheet: its name, remarks and test date, the illuminant/observer named in the
    /// sheet (null when it names none), and its Lab and data per specular mode: Sci and Sce for a sphere
    /// instrument, Clr for 45/0. A Lab is null when the sheet has no Lab columns.
    /// </summary>
    public class PanTongColor
    {
        public string SampleNames { get; set; }

        public string SampleRemarks { get; set; }

        public string DateTimeStr { get; set; }

        public StandardIlluminant? StdIllum { get; set; }

        public StandardObserver? StdObser { get; set; }

        public CIELAB SciLab { get; set; }

        public CIELAB SceLab { get; set; }

        public CIELAB ClrLab { get; set; }

        public ColorData Sci { get; set; }

        public ColorData Sce { get; set; }

        public ColorData Clr { get; set; }
    }
}
