/*
 * Collects world points one click at a time. From the first click on, the list ends with a live
 * point that follows the mouse and is drawn as a gray poly-line. A double-click drops consecutive
 * repeats, clears the list and creates the object through NewObjectTool.Create when at least two
 * vertices remain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>Each click adds a vertex and a double-click ends the object: poly-lines and cables.</summary>
    public class MultiClickTool : NewObjectTool
    {
        private readonly List<PointF> points = new List<PointF>();

        public MultiClickTool(Type drawObjectType)
            : base(drawObjectType)
        {
        }

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // The reference passed to Snap is the vertex before the moving one, or the clicked
            // point itself on the first click.
            PointF previous = this.points.Count > 1 ? this.points[this.points.Count - 2] : ToWorld(viewer, e.Location);
            PointF point = this.Snap(viewer, null, previous, e.Location);
            // The first click adds the point twice, as one fixed vertex and the live point. Later
            // clicks fix the live point and add a new live one, so [A,A] becomes [A,B,B].
            if (this.points.Count == 0)
            {
                this.points.Add(point);
            }
            else
            {
                this.points[this.points.Count - 1] = point;
            }
            this.points.Add(point);
        }

        public override void MouseMove(Viewer viewer, MouseEventArgs e)
        {
            if (this.points.Count > 1)
            {
                this.points[this.points.Count - 1] = this.Snap(viewer, null, this.points[this.points.Count - 2], e.Location);
                viewer.Invalidate();
            }
        }

        /// <summary>
        /// Release does nothing: vertices are fixed by MouseDown, and the object is made on
        /// double-click.
        /// </summary>
        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
        }

        public override void MouseDoubleClick(Viewer viewer, MouseEventArgs e)
        {
            List<PointF> vertices = new List<PointF>();
            foreach (PointF point in this.points)
            {
                // Repeated clicks on one spot leave equal neighbors such as [A,B,B,B]. Only
                // consecutive duplicates are dropped, giving [A,B].
                if (vertices.Count == 0 || vertices[vertices.Count - 1] != point)
                {
                    vertices.Add(point);
                }
            }
            this.points.Clear();
            if (vertices.Count > 1)
            {
                this.Create(viewer, vertices.ToArray());
            }
            viewer.Invalidate();
        }

        public override void Paint(Viewer viewer, Graphics graphics)
        {
            if (this.points.Count > 1)
            {
                graphics.DrawLines(Pens.Gray, this.points.ConvertAll(point => ToDevice(viewer, point)).ToArray());
            }
        }

        public override void Cancel(Viewer viewer)
        {
            this.points.Clear();
        }
    }
}
