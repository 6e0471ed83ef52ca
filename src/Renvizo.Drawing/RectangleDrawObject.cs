using System;
using System.ComponentModel;
using System.Drawing;

namespace Renvizo.Drawing
{
    [Serializable]
    public class RectangleDrawObject : DrawObject
    {
        public RectangleF Rectangle { get; set; }

        /// <summary>Gets or sets the fill colour (a Color), or null for an outline only.</summary>
        [Browsable(false)]
        public object Brush { get; set; }

        public override void SetPoints(PointF[] points)
        {
            this.Rectangle = Utils.Bounds(new PointF[] { this.ToModel(points[0]), this.ToModel(points[points.Length - 1]) });
            this.InvalidateBoundingRectangle();
        }

        protected override RectangleF GetModelBounds()
        {
            return this.Rectangle;
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            if (this.Brush is Color)
            {
                using (SolidBrush brush = new SolidBrush(monochrome ? Color.White : (Color)this.Brush))
                {
                    graphics.FillRectangle(brush, this.Rectangle);
                }
            }
            graphics.DrawRectangle(pen, this.Rectangle.X, this.Rectangle.Y, this.Rectangle.Width, this.Rectangle.Height);
        }
    }
}
