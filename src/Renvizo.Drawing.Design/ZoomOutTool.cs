using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>A click zooms out twofold about the point.</summary>
    public class ZoomOutTool : ToolBase
    {
        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                viewer.ZoomAt(e.Location, 0.5F);
            }
        }
    }
}
