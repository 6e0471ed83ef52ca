/*
 * A zoom tool driven by the viewer's mouse and paint events. MouseDown with the left button
 * records the start point, and MouseMove tracks the current point and repaints so that Paint draws
 * a gray rubber band. MouseUp ends the gesture. A drag larger than 4 pixels on both axes zooms to
 * the dragged rectangle. Otherwise it counts as a click, which zooms in twofold at the point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>A click zooms in twofold about the point; a drag zooms to the rectangle dragged.</summary>
    public class ZoomTool : ToolBase
    {
        /// <summary>
        /// Null while no gesture is in progress. Set only by a left-button MouseDown.
        /// </summary>
        private Point? start;
        private Point current;

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.start = this.current = e.Location;
            }
        }

        public override void MouseMove(Viewer viewer, MouseEventArgs e)
        {
            if (this.start.HasValue)
            {
                this.current = e.Location;
                // Asks the viewer to repaint so Paint draws the band at its new size.
                viewer.Invalidate();
            }
        }

        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
            if (!this.start.HasValue)
            {
                return;
            }
            Point from = this.start.Value;
            // The gesture is cleared before zooming, so the next repaint draws no band.
            this.start = null;
            // Both axes must move more than 4 pixels. A drag from (10,10) to (50,12) moves only 2
            // vertically, so it is treated as a click.
            if (Math.Abs(e.X - from.X) > 4 && Math.Abs(e.Y - from.Y) > 4)
            {
                // Both screen corners are converted with ToWorld, and Utils.Bounds makes the
                // rectangle from them.
                viewer.ZoomToRectangle(Utils.Bounds(new PointF[] { ToWorld(viewer, from), ToWorld(viewer, e.Location) }));
            }
            else
            {
                viewer.ZoomAt(e.Location, 2);
            }
        }

        public override void Paint(Viewer viewer, Graphics graphics)
        {
            if (this.start.HasValue)
            {
                Point from = this.start.Value;
                // Min and Abs normalise the corners, so dragging up or left still gives a positive
                // width and height.
                graphics.DrawRectangle(Pens.Gray, Math.Min(from.X, this.current.X), Math.Min(from.Y, this.current.Y), Math.Abs(this.current.X - from.X), Math.Abs(this.current.Y - from.Y));
            }
        }

        public override void Cancel(Viewer viewer)
        {
            // Drops the gesture without zooming. A later MouseUp then returns early.
            this.start = null;
        }
    }
}
