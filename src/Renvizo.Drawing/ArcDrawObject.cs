using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>An arc of the ellipse in Rectangle; a whole circle unless the angles say less.</summary>
    [Serializable]
    public class ArcDrawObject : RectangleDrawObject
    {
        public ArcDrawObject()
        {
            this.SweepAngle = 360;
        }

        public float StartAngle { get; set; }

        public float SweepAngle { get; set; }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            RectangleF r = this.Rectangle;
            if (r.Width > 0 && r.Height > 0)
            {
                graphics.DrawArc(pen, r.X, r.Y, r.Width, r.Height, this.StartAngle, this.SweepAngle);
            }
        }
    }
}
