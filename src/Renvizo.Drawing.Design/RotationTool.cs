/*
 * A left-button drag rotates the current selection about the centre of its bounding rectangle.
 * MouseDown records the centre and the pointer's starting angle. MouseMove turns the change in the
 * pointer's angle into degrees, rounded to a multiple of SnapIncrement when that is positive, and
 * repaints. MouseUp applies the last angle as one TransformSelection command. Paint shows the
 * running angle at the centre while dragging, and Cancel drops the drag without changing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Drawing.Design
{
    /// <summary>A drag turns the selection about its centre, in steps of SnapIncrement degrees.</summary>
    public class RotationTool : ToolBase
    {
        private bool dragging;
        /// <summary>
        /// World point, fixed at MouseDown, that every angle is measured around.
        /// </summary>
        private PointF center;
        private double startAngle;
        private float angle;

        public float SnapIncrement { get; set; }

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && viewer.View.Selection.Count > 0)
            {
                RectangleF bounds = viewer.View.Selection.BoundingRectangle;
                this.center = new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
                this.startAngle = this.AngleTo(ToWorld(viewer, e.Location));
                this.angle = 0;
                this.dragging = true;
            }
        }

        public override void MouseMove(Viewer viewer, MouseEventArgs e)
        {
            if (this.dragging)
            {
                float degrees = (float)(this.AngleTo(ToWorld(viewer, e.Location)) - this.startAngle);
                // With SnapIncrement 15, a 38-degree drag gives 38 / 15 = 2.53, which rounds to 3
                // and so to 45 degrees; at 0 or below, the raw degrees are kept.
                this.angle = this.SnapIncrement > 0 ? (float)Math.Round(degrees / this.SnapIncrement) * this.SnapIncrement : degrees;
                viewer.Invalidate();
            }
        }

        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
            if (!this.dragging)
            {
                return;
            }
            // Runs the move step once more so the angle reflects the release point and not only
            // the last move event.
            this.MouseMove(viewer, e);
            this.dragging = false;
            // A whole number of turns, such as 0, 360 or -360, adds no command.
            if (this.angle % 360 != 0)
            {
                Matrix2d matrix = new Matrix2d();
                matrix.Translate(this.center.X, this.center.Y);
                matrix.Rotate(this.angle);
                matrix.Translate(-this.center.X, -this.center.Y);
                viewer.CommandManager.Do(new TransformSelection(viewer, viewer.View.Selection, matrix));
            }
        }

        public override void Paint(Viewer viewer, Graphics graphics)
        {
            if (this.dragging)
            {
                PointF device = ToDevice(viewer, this.center);
                graphics.DrawString(this.angle + "°", SystemFonts.DefaultFont, Brushes.Gray, device);
            }
        }

        public override void Cancel(Viewer viewer)
        {
            this.dragging = false;
        }

        private double AngleTo(PointF point)
        {
            return Math.Atan2(point.Y - this.center.Y, point.X - this.center.X) * 180 / Math.PI;
        }
    }
}
