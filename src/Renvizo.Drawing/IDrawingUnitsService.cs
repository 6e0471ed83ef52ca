namespace Renvizo.Drawing
{
    /// <summary>The host application's units, which a units change updates along with the drawing.</summary>
    public interface IDrawingUnitsService
    {
        DrawingUnits DisplayUnits { get; set; }

        int DisplayPrecision { get; set; }
    }
}
