/*
 * Models a straight segment stored in model space, built from the first and last tool points, and
 * tests hits by distance to the segment instead of by the bounding box.
 */
using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    [Serializable]
    public class Line : DrawObject
    {
        public PointF StartPoint { get; set; }

        public PointF EndPoint { get; set; }

        public override void SetPoints(PointF[] points)
        {
            // Only the first and last points are used, and each is converted from world to model
            // space through the current parent chain, so the line should already be in its parent
            // before this call.
            this.StartPoint = this.ToModel(points[0]);
            this.EndPoint = this.ToModel(points[points.Length - 1]);
            this.InvalidateBoundingRectangle();
        }

        protected override RectangleF GetModelBounds()
        {
            return Utils.Bounds(new PointF[] { this.StartPoint, this.EndPoint });
        }

        public override bool HitTest(PointF point, float tolerance)
        {
            // Both ends are brought into world space because the tolerance is measured in world
            // units.
            PointF start = Utils.TransformPoint(this.ModelToWorld, this.StartPoint);
            PointF end = Utils.TransformPoint(this.ModelToWorld, this.EndPoint);
            // Example: for the segment (0,0)-(100,0), the point (50,3) has nearest point (50,0) at
            // distance 3, so it hits with tolerance 5 but not with tolerance 2.
            return Utils.Distance(Utils.NearestPointOnSegment(start, end, point), point) <= tolerance;
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            graphics.DrawLine(pen, this.StartPoint, this.EndPoint);
        }
    }
}
