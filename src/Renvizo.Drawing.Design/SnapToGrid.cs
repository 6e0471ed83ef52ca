using System;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Rounds a point to the nearest snap position: the grid step over the number of snaps.</summary>
    public class SnapToGrid : SnapBase
    {
        public SnapToGrid()
            : base("Snap to Grid")
        {
        }

        public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
            Grid grid = viewer.View.Grid;
            float stepX = grid.Increment.X / Math.Max(1, grid.NumberOfSnaps.X);
            float stepY = grid.Increment.Y / Math.Max(1, grid.NumberOfSnaps.Y);
            snappedPoint = new PointF((float)Math.Round(currentPoint.X / stepX) * stepX, (float)Math.Round(currentPoint.Y / stepY) * stepY);
        }
    }
}
