using System;
using System.Collections.Generic;
using System.Drawing;

namespace Renvizo.Drawing
{
    [Serializable]
    public class PolyLineDrawObject : DrawObject
    {
        private List<PointF> points = new List<PointF>();

        public List<PointF> Points
        {
            get { return this.points; }
        }

        public override void SetPoints(PointF[] points)
        {
            this.points = new List<PointF>(Array.ConvertAll(points, this.ToModel));
            this.InvalidateBoundingRectangle();
        }

        protected override RectangleF GetModelBounds()
        {
            return Utils.Bounds(this.points.ToArray());
        }

        /// <summary>The segments' end points in world space.</summary>
        public PointF[] GetWorldPoints()
        {
            PointF[] world = this.points.ToArray();
            this.ModelToWorld.TransformPoints(world);
            return world;
        }

        public override bool HitTest(PointF point, float tolerance)
        {
            PointF[] world = this.GetWorldPoints();
            for (int i = 1; i < world.Length; i++)
            {
                if (Utils.Distance(Utils.NearestPointOnSegment(world[i - 1], world[i], point), point) <= tolerance)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            if (this.points.Count > 1)
            {
                graphics.DrawLines(pen, this.points.ToArray());
            }
        }
    }
}
