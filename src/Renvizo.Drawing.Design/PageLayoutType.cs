namespace Renvizo.Drawing.Design
{
    /// <summary>How a drawing is laid out on the printed page: fitted to the margins.</summary>
    public class PageLayoutType
    {
        public PageLayoutType()
        {
            this.FitToMargins = true;
        }

        public bool FitToMargins { get; set; }
    }
}
