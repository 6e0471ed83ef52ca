namespace Renvizo.Drawing
{
    /// <summary>Units lengths are shown in; world space is in tenths of a millimetre.</summary>
    public enum DrawingUnits
    {
        Unknown,
        Millimeters,
        Centimeters,
        Meters,
        Inches,
        Feet
    }
}
