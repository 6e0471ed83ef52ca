namespace Renvizo.Drawing.Design
{
    /// <summary>How a drawing is laid out on the printed page; ViewerPrintDocument fits it to the margins.</summary>
    public class PageLayoutType
    {
    }
}
