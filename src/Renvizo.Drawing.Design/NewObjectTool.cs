/*
 * Turns a press, drag and release into a new object. The snapped press point becomes Start, each
 * move updates Current and repaints a gray line between them, and release creates the object
 * through the two points unless they are equal. Create instantiates DrawObjectType, applies the
 * viewer's defaults by object kind, sets the points from the overridable Shape, adds the object
 * through an undoable command and then calls OnCreated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Drawing.Design
{
    /// <summary>A drag from one point to another creates an object of the given type on the current layer.</summary>
    public class NewObjectTool : ToolBase
    {
        private bool dragging;

        public NewObjectTool(Type drawObjectType)
        {
            this.DrawObjectType = drawObjectType;
        }

        public Type DrawObjectType { get; private set; }

        protected PointF Start { get; set; }

        protected PointF Current { get; set; }

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The press point is passed as its own snap reference, and Current starts equal to
                // Start.
                this.Start = this.Current = this.Snap(viewer, null, ToWorld(viewer, e.Location), e.Location);
                this.dragging = true;
            }
        }

        public override void MouseMove(Viewer viewer, MouseEventArgs e)
        {
            if (this.dragging)
            {
                this.Current = this.Snap(viewer, null, this.Start, e.Location);
                viewer.Invalidate();
            }
        }

        public override void MouseUp(Viewer viewer, MouseEventArgs e)
        {
            if (this.dragging)
            {
                // The release position counts as a final move, so the object ends where the button
                // went up.
                this.MouseMove(viewer, e);
                this.dragging = false;
                // Equal points are skipped, so a plain click leaves the drawing unchanged.
                if (this.Current != this.Start)
                {
                    this.Create(viewer, new PointF[] { this.Start, this.Current });
                }
                viewer.Invalidate();
            }
        }

        public override void Paint(Viewer viewer, Graphics graphics)
        {
            if (this.dragging)
            {
                graphics.DrawLine(Pens.Gray, ToDevice(viewer, this.Start), ToDevice(viewer, this.Current));
            }
        }

        public override void Cancel(Viewer viewer)
        {
            // Only the drag flag is reset; the view is not repainted here.
            this.dragging = false;
        }

        /// <summary>Creates the object through the points with the viewer's defaults and adds it undoably.</summary>
        protected DrawObject Create(Viewer viewer, PointF[] points)
        {
            // DrawObjectType needs a public parameterless constructor and must derive from
            // DrawObject, or this line throws.
            DrawObject drawObject = (DrawObject)Activator.CreateInstance(this.DrawObjectType);
            drawObject.Layer = viewer.View.CurrentLayer;
            drawObject.PenColor = viewer.DefaultPen.Color;
            drawObject.PenWidth = viewer.DefaultPenWidth;
            RectangleDrawObject rectangle = drawObject as RectangleDrawObject;
            // An empty default brush color leaves the rectangle's own brush.
            if (rectangle != null && !viewer.DefaultBrushColor.IsEmpty)
            {
                rectangle.Brush = viewer.DefaultBrushColor;
            }
            TextDrawObject text = drawObject as TextDrawObject;
            if (text != null)
            {
                text.SetMatrix(viewer.DefaultTextMatrix);
                text.Height = viewer.DefaultDrawingFont.Size;
                text.FontName = viewer.DefaultDrawingFont.Name;
                // This is set after the general pen color, so text takes the default font color
                // instead.
                text.PenColor = viewer.DefaultFontColor;
            }
            DimensionDrawObjectCollection dimension = drawObject as DimensionDrawObjectCollection;
            if (dimension != null)
            {
                dimension.SetDisplayUnits(viewer.View.DisplayUnits, viewer.View.DisplayPrecision);
            }
            // The points are applied last, after the matrix and settings above.
            drawObject.SetPoints(this.Shape(points));
            SelectionCollection added = new SelectionCollection();
            added.Add(drawObject);
            viewer.CommandManager.Do(new AddDrawObjects(viewer, added, true));
            // The hook runs only after the add command has been done.
            this.OnCreated(viewer, drawObject);
            return drawObject;
        }

        /// <summary>The points the object is drawn through, from the points clicked.</summary>
        protected virtual PointF[] Shape(PointF[] points)
        {
            // Subclasses can derive a different shape from the clicked points; the default keeps
            // them as given.
            return points;
        }

        protected virtual void OnCreated(Viewer viewer, DrawObject drawObject)
        {
        }
    }
}
