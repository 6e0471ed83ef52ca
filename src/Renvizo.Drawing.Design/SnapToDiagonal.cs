/*
 * Projects the point onto the nearest of eight directions, 45 degrees apart, that run out from
 * originalPoint.
 */
using System;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Keeps a point on the nearest horizontal, vertical or 45-degree line through the original point.</summary>
    public class SnapToDiagonal : SnapBase
    {
        public SnapToDiagonal()
            : base("Snap to Diagonal")
        {
        }

        public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
            float x = currentPoint.X - originalPoint.X;
            float y = currentPoint.Y - originalPoint.Y;
            // The offset (10,8) lies at 38.7 degrees, which is 0.86 of a 45-degree step, so it
            // rounds to 45; the projection length of 12.73 lands the point at (9,9) from
            // originalPoint.
            double angle = Math.Round(Math.Atan2(y, x) / (Math.PI / 4)) * (Math.PI / 4);
            double length = x * Math.Cos(angle) + y * Math.Sin(angle);
            snappedPoint = new PointF(originalPoint.X + (float)(length * Math.Cos(angle)), originalPoint.Y + (float)(length * Math.Sin(angle)));
        }
    }
}
