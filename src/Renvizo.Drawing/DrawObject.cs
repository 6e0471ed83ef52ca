/*
 * Models a shape that lives in its own model space and reaches world space through a chain of
 * matrices: its own matrix, then each parent's in turn, as ModelToWorld composes. World bounds are
 * cached and recomputed lazily; any change to a matrix, to the geometry or to parenthood has to
 * call InvalidateBoundingRectangle so that stale bounds on this object, its descendants and its
 * ancestors are dropped. Drawing maps model space straight to the device by appending the caller's
 * world-to-device matrix and lets subclasses paint in model coordinates through DrawModel.
 * Subclasses supply geometry by overriding GetModelBounds, SetPoints, HitTest and DrawModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Renvizo.Design;
using Renvizo.Drawing.Design;

namespace Renvizo.Drawing
{
    /// <summary>
    /// A drawing shape: its geometry in model space, its own matrix to its parent, a layer,
    /// extra data and connection points. BoundingRectangle is in world space.
    /// </summary>
    [Serializable]
    public class DrawObject
    {
        /// <summary>
        /// Maps this object's model space into its parent's space, not into world space.
        /// </summary>
        private Matrix2d matrix = new Matrix2d();
        private AttributeCollection extraDataCollection = new AttributeCollection();
        private List<ConnectionPoint> connectionPoints = new List<ConnectionPoint>();
        /// <summary>
        /// Not serialized; DrawObjectCollection relinks its children after deserialization.
        /// </summary>
        [NonSerialized]
        private DrawObject parent;
        /// <summary>
        /// Not serialized, and the flag below is then false, so bounds are recomputed on first
        /// access after loading.
        /// </summary>
        [NonSerialized]
        private RectangleF boundingRectangle;
        [NonSerialized]
        private bool boundingRectangleValid;

        public DrawObject()
        {
            this.PenWidth = 1;
        }

        [Browsable(false)]
        public RectangleF BoundingRectangle
        {
            get
            {
                // Lazy: the rectangle is computed only when read after an invalidation.
                if (!this.boundingRectangleValid)
                {
                    this.RecalcBoundingRectangle();
                }
                return this.boundingRectangle;
            }
        }

        [Browsable(false)]
        public AttributeCollection ExtraDataCollection
        {
            get { return this.extraDataCollection; }
        }

        [Category("Appearance")]
        [MultipleSelectionBrowsable(true)]
        [TypeConverter(typeof(LayerConverter))]
        [Editor(typeof(LayersPropertyGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Layer Layer { get; set; }

        /// <summary>Gets or sets the line colour; Color.Empty (unset) draws black.</summary>
        [Category("Appearance")]
        [DisplayName("Line Color")]
        [MultipleSelectionBrowsable(true)]
        public Color PenColor { get; set; }

        [Category("Appearance")]
        [DisplayName("Line Width")]
        [MultipleSelectionBrowsable(true)]
        public float PenWidth { get; set; }

        [Browsable(false)]
        public DrawObject Parent
        {
            get { return this.parent; }
            internal set { this.parent = value; }
        }

        /// <summary>Gets the outermost ancestor below the view's root collection.</summary>
        [Browsable(false)]
        public DrawObject RootDrawObject
        {
            get
            {
                DrawObject drawObject = this;
                // Stops one level below the topmost object. Example: with root R holding group G
                // holding line L, the walk from L moves to G, sees that G's parent R has no
                // parent, and returns G; an object without a parent returns itself.
                while (drawObject.Parent != null && drawObject.Parent.Parent != null)
                {
                    drawObject = drawObject.Parent;
                }
                return drawObject;
            }
        }

        [Browsable(false)]
        public Matrix2d ModelToWorld
        {
            get
            {
                // Cloned so that callers may modify the result, as Draw and ToModel do, without
                // touching the stored matrix.
                Matrix2d result = this.matrix.Clone();
                if (this.Parent != null)
                {
                    // Append applies the parent's chain after this object's own matrix: model to
                    // parent space, then on up to world space.
                    result.Multiply(this.Parent.ModelToWorld, MatrixOrder.Append);
                }
                return result;
            }
        }

        [Browsable(false)]
        public bool IsConnectable
        {
            get { return this.connectionPoints.Count > 0; }
        }

        [Browsable(false)]
        public IEnumerable<ConnectionPoint> ConnectionPoints
        {
            get { return this.connectionPoints; }
        }

        public ConnectionPoint AddConnectionPoint(PointF position)
        {
            ConnectionPoint connectionPoint = new ConnectionPoint(this, position);
            this.connectionPoints.Add(connectionPoint);
            return connectionPoint;
        }

        public Matrix2d GetMatrix()
        {
            // A copy, so changes to the result cannot bypass the bounds invalidation that
            // SetMatrix and Transform perform.
            return this.matrix.Clone();
        }

        public void SetMatrix(Matrix2d matrix)
        {
            // Copied, so later changes to the caller's matrix do not move this object.
            this.matrix = matrix.Clone();
            this.InvalidateBoundingRectangle();
        }

        /// <summary>Composes a matrix into this object's own matrix.</summary>
        public void Transform(Matrix2d matrix, MatrixOrder order)
        {
            // Prepend applies the given matrix in model space before the existing one; Append
            // applies it afterwards, in the parent's space.
            this.matrix.Multiply(matrix, order);
            this.InvalidateBoundingRectangle();
        }

        public virtual void RecalcBoundingRectangle()
        {
            this.boundingRectangle = this.CalculateBoundingRectangle();
            this.boundingRectangleValid = true;
        }

        /// <summary>Marks this object's bounds, its ancestors' and its descendants' as stale.</summary>
        public void InvalidateBoundingRectangle()
        {
            // Descendants are included because their world bounds are computed through this
            // object's matrix.
            Viewer.VisitDrawObjectTree(new DrawObject[] { this }, drawObject => drawObject.boundingRectangleValid = false);
            // Ancestors are included because their bounds are the union of their children's.
            for (DrawObject ancestor = this.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                ancestor.boundingRectangleValid = false;
            }
        }

        protected virtual RectangleF CalculateBoundingRectangle()
        {
            // Transforms the model-space bounds into a world-space rectangle.
            return Utils.TransformRectangle(this.ModelToWorld, this.GetModelBounds());
        }

        /// <summary>The geometry's bounds in model space.</summary>
        protected virtual RectangleF GetModelBounds()
        {
            return RectangleF.Empty;
        }

        /// <summary>Sets the geometry from the points a tool collected, in world space.</summary>
        public virtual void SetPoints(PointF[] points)
        {
            // Subclasses that can be drawn from tool points must override this method.
            throw new NotSupportedException(this.GetType().Name + " is not drawn from points.");
        }

        /// <summary>Whether a world point lies on this object, within a world tolerance.</summary>
        public virtual bool HitTest(PointF point, float tolerance)
        {
            // Without an override, a point counts as a hit anywhere inside the world bounds grown
            // by the tolerance on every side.
            RectangleF bounds = this.BoundingRectangle;
            bounds.Inflate(tolerance, tolerance);
            return bounds.Contains(point);
        }

        /// <summary>Paints the object; worldToDevice maps world space to the graphics surface.</summary>
        public virtual void Draw(Graphics graphics, Matrix2d worldToDevice, bool monochrome)
        {
            Matrix2d modelToDevice = this.ModelToWorld;
            // Model to world first, then world to device.
            modelToDevice.Multiply(worldToDevice, MatrixOrder.Append);
            using (Matrix transform = modelToDevice.ToMatrix())
            {
                // The graphics state is restored afterwards so that the transform set here does
                // not carry over to the next object drawn.
                GraphicsState state = graphics.Save();
                graphics.Transform = transform;
                // Because the pen is used under the model-to-device transform, its width is scaled
                // by that transform along with the geometry.
                using (Pen pen = new Pen(monochrome || this.PenColor.IsEmpty ? Color.Black : this.PenColor, this.PenWidth))
                {
                    this.DrawModel(graphics, pen, monochrome);
                }
                graphics.Restore(state);
            }
        }

        /// <summary>Paints the geometry in model space.</summary>
        protected virtual void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
        }

        protected PointF ToModel(PointF worldPoint)
        {
            // Inverting the model-to-world matrix maps a world point into this object's model
            // space; the result depends on the parent chain in place at the time of the call.
            Matrix2d worldToModel = this.ModelToWorld;
            worldToModel.Invert();
            return Utils.TransformPoint(worldToModel, worldPoint);
        }
    }
}
