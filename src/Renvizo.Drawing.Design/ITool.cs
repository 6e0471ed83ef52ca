using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>Handles the viewer's mouse while it is the viewer's active tool.</summary>
    public interface ITool
    {
        void MouseDown(Viewer viewer, MouseEventArgs e);

        void MouseMove(Viewer viewer, MouseEventArgs e);

        void MouseUp(Viewer viewer, MouseEventArgs e);

        void MouseDoubleClick(Viewer viewer, MouseEventArgs e);

        /// <summary>Paints the tool's feedback, such as a rubber band, in device space.</summary>
        void Paint(Viewer viewer, Graphics graphics);

        /// <summary>Drops whatever the tool was in the middle of.</summary>
        void Cancel(Viewer viewer);
    }
}
