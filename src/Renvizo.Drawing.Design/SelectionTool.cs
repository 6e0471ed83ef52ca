/*
 * Left-button presses select, deselect or start a drag, and the release either moves the selection
 * or adds what a rubber band fully encloses. MouseDown fixes the start world point and decides
 * from the hit object and Shift whether the drag moves or draws a band. MouseMove updates current,
 * snapped through the tool's Snap when moving. MouseUp commits a TransformSelection by current
 * minus start, or extends the selection from the band. Paint draws a dotted preview of either
 * case, right clicks and double clicks go out as events, and SetViewerOnly turns every drag into a
 * band.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Click selects the top object on a shown, unlocked layer (Shift adds or removes); a drag
    /// moves the selection, or with nothing hit selects what a rubber band encloses.
    /// </summary>
    public class SelectionTool : ToolBase
    {
        private bool viewerOnly;
        private bool dragging;
        private bool moving;
        private PointF start;
        private PointF current;

        public event EventHandler DoubleClick;

        public event EventHandler<MouseEventArgs> RightClick;

        /// <summary>Whether objects on locked layers can be selected.</summary>
        protected virtual bool IncludeLocked
        {
            get { return false; }
        }

        /// <summary>Keeps the tool to selecting: nothing is moved any more.</summary>
        public void SetViewerOnly()
        {
            this.viewerOnly = true;
        }

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.RightClick != null)
                {
                    this.RightClick(viewer, e);
                }
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            this.start = this.current = ToWorld(viewer, e.Location);
            DrawObject hit = viewer.HitTest(this.start, this.IncludeLocked);
            SelectionCollection selection = viewer.View.Selection;
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                if (hit != null && selection.Contains(hit))
                {
                    selection.Remove(hit);
                    // Clearing hit after a Shift-click removal makes the drag that follows a
                    // rubber band rather than a move.
                    hit = null;
                }
                else if (hit != null)
                {
                    selection.Add(hit);
                }
            }
            else if (hit == null)
            {
                // A plain click on empty space clears the selection, so any band that follows
                // starts from nothing.
                selection.Clear();
            }
            else if (!selection.Contains(hit))
            {
                selection.Clear();
                selection.Add(hit);
            }
            this.dragging = true;
            // A drag moves only when something was hit and viewerOnly is not set.
            this.moving = hit != null && !this.viewerOnly;
        }

        public override void MouseMove(Viewer viewer, MouseEventArgs e)
        {
            if (this.dragging)
            {
                // Snapping gets the moved object only when exactly one object is selected; with
                // several it gets null.
                DrawObject movingDrawObject = viewer.View.Selection.Count == 1 ? viewer.View.Selection[0] : null;
                this.current = this.moving ? this.Snap(viewer, movingDrawObject, this.start, e.Location) : ToWorld(viewer, e.Location);
                viewer.Invalidate();
            }
        }

        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
            if (!this.dragging)
            {
                return;
            }
            this.MouseMove(viewer, e);
            this.dragging = false;
            SelectionCollection selection = viewer.View.Selection;
            // A press and release with no movement changes nothing.
            if (this.moving && (this.current.X != this.start.X || this.current.Y != this.start.Y))
            {
                Matrix2d matrix = new Matrix2d();
                matrix.Translate(this.current.X - this.start.X, this.current.Y - this.start.Y);
                // The command receives a clone of the selection rather than the live collection.
                SelectionCollection moved = (SelectionCollection)selection.Clone();
                viewer.CommandManager.Do(new TransformSelection(viewer, moved, matrix, true));
            }
            else if (!this.moving)
            {
                // An object counts only when its bounds lie wholly inside the band and its layer
                // passes the same shown and locked test as HitTest; a band of zero width or
                // height, as from a plain click, adds nothing.
                RectangleF band = Utils.Bounds(new PointF[] { this.start, this.current });
                if (band.Width > 0 && band.Height > 0)
                {
                    foreach (DrawObject drawObject in viewer.View.DrawObjects)
                    {
                        Layer layer = drawObject.Layer;
                        if ((layer == null || (layer.Displayed && (this.IncludeLocked || !layer.Locked))) && band.Contains(drawObject.BoundingRectangle))
                        {
                            selection.Add(drawObject);
                        }
                    }
                }
            }
            this.moving = false;
            viewer.Invalidate();
        }

        public override void MouseDoubleClick(Viewer viewer, MouseEventArgs e)
        {
            if (this.DoubleClick != null)
            {
                this.DoubleClick(viewer, EventArgs.Empty);
            }
        }

        public override void Paint(Viewer viewer, Graphics graphics)
        {
            if (!this.dragging)
            {
                return;
            }
            using (Pen pen = new Pen(Color.Gray) { DashStyle = DashStyle.Dot })
            {
                if (this.moving)
                {
                    RectangleF bounds = viewer.View.Selection.BoundingRectangle;
                    // Offsets the selection's world bounds by the drag so the outline follows the
                    // pointer.
                    bounds.Offset(this.current.X - this.start.X, this.current.Y - this.start.Y);
                    RectangleF device = Utils.TransformRectangle(viewer.WorldToDevice, bounds);
                    graphics.DrawRectangle(pen, device.X, device.Y, device.Width, device.Height);
                }
                else
                {
                    RectangleF device = Utils.TransformRectangle(viewer.WorldToDevice, Utils.Bounds(new PointF[] { this.start, this.current }));
                    graphics.DrawRectangle(pen, device.X, device.Y, device.Width, device.Height);
                }
            }
        }

        public override void Cancel(Viewer viewer)
        {
            this.dragging = this.moving = false;
        }
    }
}
