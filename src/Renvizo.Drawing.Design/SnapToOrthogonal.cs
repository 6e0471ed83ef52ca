/*
 * Keeps only the larger of the two offsets from originalPoint, so the point moves along a
 * horizontal or vertical line.
 */
using System;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Keeps a point level with, or straight above or below, the original point.</summary>
    public class SnapToOrthogonal : SnapBase
    {
        public SnapToOrthogonal()
            : base("Snap to Orthogonal")
        {
        }

        public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
            // Equal offsets count as horizontal: from (0,0), the point (5,5) gives (5,0) and the
            // point (3,7) gives (0,7).
            if (Math.Abs(currentPoint.X - originalPoint.X) >= Math.Abs(currentPoint.Y - originalPoint.Y))
            {
                snappedPoint = new PointF(currentPoint.X, originalPoint.Y);
            }
            else
            {
                snappedPoint = new PointF(originalPoint.X, currentPoint.Y);
            }
        }
    }
}
