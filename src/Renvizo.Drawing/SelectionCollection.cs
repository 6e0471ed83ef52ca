using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renvizo.Drawing
{
    /// <summary>An ordered set of draw objects, such as the view's selection.</summary>
    public class SelectionCollection : IEnumerable<DrawObject>, ICloneable
    {
        private List<DrawObject> drawObjects = new List<DrawObject>();

        public event EventHandler SelectionChanged;

        public int Count
        {
            get { return this.drawObjects.Count; }
        }

        public DrawObject this[int index]
        {
            get { return this.drawObjects[index]; }
        }

        public RectangleF BoundingRectangle
        {
            get
            {
                RectangleF bounds = RectangleF.Empty;
                foreach (DrawObject drawObject in this.drawObjects)
                {
                    bounds = Utils.Union(bounds, drawObject.BoundingRectangle);
                }
                return bounds;
            }
        }

        public IEnumerable<DrawObject> DrawObjects
        {
            get { return this.drawObjects; }
            set
            {
                this.drawObjects = new List<DrawObject>(value);
                this.OnSelectionChanged();
            }
        }

        public void Add(DrawObject drawObject)
        {
            if (!this.drawObjects.Contains(drawObject))
            {
                this.drawObjects.Add(drawObject);
                this.OnSelectionChanged();
            }
        }

        public void AddRange(IEnumerable<DrawObject> drawObjects)
        {
            foreach (DrawObject drawObject in new List<DrawObject>(drawObjects))
            {
                this.Add(drawObject);
            }
        }

        public void Remove(DrawObject drawObject)
        {
            if (this.drawObjects.Remove(drawObject))
            {
                this.OnSelectionChanged();
            }
        }

        public bool Contains(DrawObject drawObject)
        {
            return this.drawObjects.Contains(drawObject);
        }

        public void Clear()
        {
            if (this.drawObjects.Count > 0)
            {
                this.drawObjects.Clear();
                this.OnSelectionChanged();
            }
        }

        /// <summary>A new collection holding the same objects.</summary>
        public object Clone()
        {
            SelectionCollection clone = new SelectionCollection();
            clone.drawObjects.AddRange(this.drawObjects);
            return clone;
        }

        /// <summary>Applies a world-space matrix to every object.</summary>
        public void Transform(Matrix2d matrix)
        {
            foreach (DrawObject drawObject in this.drawObjects)
            {
                drawObject.Transform(matrix, MatrixOrder.Append);
            }
        }

        public IEnumerator<DrawObject> GetEnumerator()
        {
            return this.drawObjects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private void OnSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
