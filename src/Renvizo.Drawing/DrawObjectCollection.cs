/*
 * Groups draw objects into a tree: Insert and Remove keep each child's Parent link and the cached
 * bounds in step, and a collection's world bounds are the union of its children's. Hit testing
 * passes when any child hits, and drawing visits the children in list order while skipping those
 * on hidden layers. Because Parent is not serialized, the link is rebuilt after deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Renvizo.Design;
using Renvizo.Drawing.Design;

namespace Renvizo.Drawing
{
    /// <summary>A group of draw objects; its bounds are the union of its children's.</summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(DrawObjectCollectionTypeDescriptionProvider))]
    public class DrawObjectCollection : DrawObject, IEnumerable<DrawObject>
    {
        private readonly List<DrawObject> children = new List<DrawObject>();

        [Browsable(false)]
        public int Count
        {
            get { return this.children.Count; }
        }

        /// <summary>
        /// Edits made directly to this list skip the Parent linking and bounds invalidation that
        /// Insert and Remove perform.
        /// </summary>
        [Browsable(false)]
        public List<DrawObject> Children
        {
            get { return this.children; }
        }

        public void Add(DrawObject drawObject)
        {
            this.Insert(this.children.Count, drawObject);
        }

        public void Insert(int index, DrawObject drawObject)
        {
            this.children.Insert(index, drawObject);
            // Parent is set before the invalidation so that it reaches the new ancestors as well.
            drawObject.Parent = this;
            drawObject.InvalidateBoundingRectangle();
        }

        public void Remove(DrawObject drawObject)
        {
            if (this.children.Remove(drawObject))
            {
                // Invalidates this collection and its ancestors while the child is still linked to
                // it; the child has already left the list, so it is handled separately below.
                this.InvalidateBoundingRectangle();
                // Once unlinked, the child's world position no longer includes this collection's
                // matrix, so its bounds are invalidated again.
                drawObject.Parent = null;
                drawObject.InvalidateBoundingRectangle();
            }
        }

        public int IndexOf(DrawObject drawObject)
        {
            return this.children.IndexOf(drawObject);
        }

        public IEnumerator<DrawObject> GetEnumerator()
        {
            return this.children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected override RectangleF CalculateBoundingRectangle()
        {
            // An empty collection has RectangleF.Empty as its bounds; the children's bounds are
            // already in world space, so no further transform is applied.
            RectangleF bounds = RectangleF.Empty;
            foreach (DrawObject child in this.children)
            {
                bounds = Utils.Union(bounds, child.BoundingRectangle);
            }
            return bounds;
        }

        public override bool HitTest(PointF point, float tolerance)
        {
            return this.children.Exists(child => child.HitTest(point, tolerance));
        }

        public override void Draw(Graphics graphics, Matrix2d worldToDevice, bool monochrome)
        {
            foreach (DrawObject child in this.children)
            {
                // A child with no layer is always drawn; the collection's own layer is not checked
                // here.
                if (child.Layer == null || child.Layer.Displayed)
                {
                    child.Draw(graphics, worldToDevice, monochrome);
                }
            }
        }

        /// <summary>
        /// Restores the Parent links after loading, since that field is not serialized.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (DrawObject child in this.children)
            {
                child.Parent = this;
            }
        }
    }
}
