namespace Soldabex.ColorDb
{
    /// <summary>
    /// Names of colour value types, kept as string constants.
    /// </summary>
    public static class ColorValueTypes
    {
        public const string CIELAB = "CIELAB";
        public const string CIELCH = "CIELCH";
        public const string CIEXYZ = "CIEXYZ";
        public const string CIEYxy = "CIEYxy";

        public const string SPECTRA = "SPECTRA";
        public const string DENSITY = "DENSITY";
    }
}
