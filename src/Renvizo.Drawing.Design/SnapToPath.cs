/*
 * Finds the closest point on any segment of a shown Line or PolyLineDrawObject and moves the point
 * there, naming that object as the connector.
 */
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Moves a point onto the nearest line or poly-line within the pick distance.</summary>
    public class SnapToPath : SnapBase
    {
        public SnapToPath()
            : base("Snap to Path")
        {
        }

        public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
            // The reach is PickDistance in world units, so at zoom 0.5 it is 20; if nothing is
            // that close, both ref values stay as they came in.
            float best = Viewer.PickDistance / viewer.Zoom;
            PointF found = snappedPoint;
            DrawObject foundObject = connectorDrawObject;
            Viewer.VisitDrawObjectTree(viewer.View.DrawObjects, drawObject =>
            {
                // Only the moving object itself is skipped, compared by reference; objects on
                // hidden layers are skipped, but objects with no layer are not.
                if (drawObject == movingDrawObject || (drawObject.Layer != null && !drawObject.Layer.Displayed))
                {
                    return;
                }
                PointF[] points = null;
                Line line = drawObject as Line;
                PolyLineDrawObject polyLine = drawObject as PolyLineDrawObject;
                if (line != null)
                {
                    points = new PointF[] { line.StartPoint, line.EndPoint };
                    // Line ends are model coordinates, so they go through ModelToWorld before they
                    // are compared with the world point.
                    drawObject.ModelToWorld.TransformPoints(points);
                }
                else if (polyLine != null)
                {
                    points = polyLine.GetWorldPoints();
                }
                for (int i = 1; points != null && i < points.Length; i++)
                {
                    PointF nearest = Utils.NearestPointOnSegment(points[i - 1], points[i], currentPoint);
                    float distance = Utils.Distance(nearest, currentPoint);
                    // Because the test is <=, a later segment at the same distance wins.
                    if (distance <= best)
                    {
                        best = distance;
                        found = nearest;
                        foundObject = drawObject;
                    }
                }
            });
            snappedPoint = found;
            connectorDrawObject = foundObject;
        }
    }
}
