namespace BestMatchFunction
{
    /// <summary>
    /// The specular mode of the rows, in the order of the import dialog's list: Auto (read as SCI), SCI, SCE, or
    /// two rows a colour (SCI then SCE, or SCE then SCI).
    /// </summary>
    public enum ScModeSetting
    {
        Auto,
        SCI,
        SCE,
        SCI_SCE,
        SCE_SCI
    }
}
