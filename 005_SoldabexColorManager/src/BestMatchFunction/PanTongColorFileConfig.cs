namespace BestMatchFunction
{
    /// <summary>
    /// Where the colours sit in a sheet: the file and sheet, the rows (EndRow below StartRow reads to the first
    /// empty row), the columns by letter (null when the sheet has none), the wavelengths of the reflectance
    /// columns and how rows pair up with specular modes (IfNot45_0: a sphere instrument's SCI/SCE rows).
    /// </summary>
    public class PanTongColorFileConfig
    {
        public string FilePath { get; set; }

        public string SheetName { get; set; }

        public int StartRow { get; set; }

        public int EndRow { get; set; }

        public string SampleNameColumn { get; set; }

        public string SampleRemarksColumn { get; set; }

        public string LabStartColumn { get; set; }

        public string YxyStartColumn { get; set; }

        public string SpectraStartColumn { get; set; }

        public string TestDateTimeColumn { get; set; }

        public string IllumObserRemarks { get; set; }

        public WavelengthRange WavelengthRange { get; set; }

        public ScModeSetting ScModeSetting { get; set; }

        public bool IfNot45_0 { get; set; }
    }
}
