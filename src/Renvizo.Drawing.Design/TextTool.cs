/*
 * Creates a TextDrawObject through NewObjectTool.Create at the snapped point of a left click, all
 * on the press.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>A click places text in the viewer's default font and text matrix.</summary>
    public class TextTool : NewObjectTool
    {
        public TextTool()
            : base(typeof(TextDrawObject))
        {
        }

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Snap gets no moving object, because nothing exists yet.
                this.Create(viewer, new PointF[] { this.Snap(viewer, null, ToWorld(viewer, e.Location), e.Location) });
            }
        }

        /// <summary>
        /// Left empty so that nothing more happens on release.
        /// </summary>
        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
        }
    }
}
