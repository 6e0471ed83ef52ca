/*
 * Replaces the dragged points with a half circle whose diameter runs from the first point to the
 * last, sampled at Segments plus one points.
 */
using System;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>A drag from one end to the other draws a cable as a half circle.</summary>
    public class CableArcTool : NewObjectTool
    {
        private const int Segments = 16;

        public CableArcTool()
            : base(typeof(Cable))
        {
        }

        protected override PointF[] Shape(PointF[] points)
        {
            PointF start = points[0];
            PointF end = points[points.Length - 1];
            PointF center = new PointF((start.X + end.X) / 2, (start.Y + end.Y) / 2);
            double radius = Utils.Distance(start, end) / 2;
            double startAngle = Math.Atan2(start.Y - center.Y, start.X - center.X);
            PointF[] arc = new PointF[Segments + 1];
            for (int i = 0; i <= Segments; i++)
            {
                // Angles step by pi/16 from the start point's angle around the center: for start
                // (0,0) and end (2,0), the center is (1,0) and the angles run from pi to 2pi.
                double angle = startAngle + Math.PI * i / Segments;
                arc[i] = new PointF((float)(center.X + radius * Math.Cos(angle)), (float)(center.Y + radius * Math.Sin(angle)));
            }
            // Set exactly to the end point, so rounding in the last cos and sin leaves no gap.
            arc[Segments] = end;
            return arc;
        }
    }
}
