using System.Collections.Generic;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Moves a point so that it, or a connection point of the object being moved, lands on another
    /// object's connection point within the pick distance, reporting that point's owner.
    /// </summary>
    public class SnapToConnection : SnapBase
    {
        public SnapToConnection()
            : base("Snap to Connection")
        {
        }

        public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
            // The moving object's own points, where the move would put them; a point being placed
            // counts as one of them.
            List<PointF> moving = new List<PointF>() { PointF.Empty };
            DrawObject movingRoot = movingDrawObject == null ? null : movingDrawObject.RootDrawObject;
            if (movingDrawObject != null)
            {
                Viewer.VisitDrawObjectTree(new DrawObject[] { movingDrawObject }, drawObject =>
                {
                    foreach (ConnectionPoint connectionPoint in drawObject.ConnectionPoints)
                    {
                        PointF world = connectionPoint.WorldPosition;
                        moving.Add(new PointF(world.X - originalPoint.X, world.Y - originalPoint.Y));
                    }
                });
            }
            float best = Viewer.PickDistance / viewer.Zoom;
            PointF found = snappedPoint;
            DrawObject foundObject = connectorDrawObject;
            Viewer.VisitDrawObjectTree(viewer.View.DrawObjects, drawObject =>
            {
                if (movingRoot != null && drawObject.RootDrawObject == movingRoot)
                {
                    return;
                }
                foreach (ConnectionPoint connectionPoint in drawObject.ConnectionPoints)
                {
                    PointF target = connectionPoint.WorldPosition;
                    foreach (PointF offset in moving)
                    {
                        float distance = Utils.Distance(target, new PointF(currentPoint.X + offset.X, currentPoint.Y + offset.Y));
                        if (distance <= best)
                        {
                            best = distance;
                            found = new PointF(target.X - offset.X, target.Y - offset.Y);
                            foundObject = drawObject;
                        }
                    }
                }
            });
            snappedPoint = found;
            connectorDrawObject = foundObject;
        }
    }
}
