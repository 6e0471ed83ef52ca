using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>A line from one point to another that runs across, down and across again.</summary>
    [Serializable]
    public class DogLeg : PolyLineDrawObject
    {
        public override void SetPoints(PointF[] points)
        {
            PointF start = points[0];
            PointF end = points[points.Length - 1];
            float middle = (start.X + end.X) / 2;
            base.SetPoints(new PointF[] { start, new PointF(middle, start.Y), new PointF(middle, end.Y), end });
        }
    }
}
