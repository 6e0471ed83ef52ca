namespace Renvizo.Drawing
{
    /// <summary>How text heights read from a symbol are converted (see Renvizo.Sdps01.Import).</summary>
    public enum TextSizeConversionMode
    {
        Unchanged,
        CharacterHeightToEmHeight,
        EmHeightToCharacterHeight
    }
}
