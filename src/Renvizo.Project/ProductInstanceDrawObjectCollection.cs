using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using Renvizo.Audio.Design;
using Renvizo.Drawing;

namespace Renvizo.Project
{
    /// <summary>A product instance's symbol on the drawing.</summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(ProductInstanceDrawObjectTypeDescriptionProvider))]
    public class ProductInstanceDrawObjectCollection : DrawObjectCollection
    {
        public ProductInstance ProductInstance { get; set; }

        /// <summary>Gets whether dragging the symbol's handles sizes it rather than moves it.</summary>
        public bool IsSizingEnabled { get; private set; }

        public void SetSizingEnabled(bool enabled)
        {
            this.IsSizingEnabled = enabled;
        }

        /// <summary>Takes a loaded symbol's objects, and its drawing-wide attributes, as this symbol's own.</summary>
        public void SetDrawing(DrawingView drawing)
        {
            foreach (DrawObject drawObject in new List<DrawObject>(drawing.DrawObjects))
            {
                drawing.DrawObjects.Remove(drawObject);
                this.Add(drawObject);
            }
            foreach (Attribute attribute in drawing.DrawObjects.ExtraDataCollection)
            {
                if (!this.ExtraDataCollection.Contains(attribute.Name))
                {
                    this.ExtraDataCollection.Add(new Attribute(attribute.Name, attribute.Value));
                }
            }
        }

        public void Translate(float offsetX, float offsetY)
        {
            Matrix2d matrix = new Matrix2d();
            matrix.Translate(offsetX, offsetY);
            this.Transform(matrix, MatrixOrder.Append);
        }
    }
}
