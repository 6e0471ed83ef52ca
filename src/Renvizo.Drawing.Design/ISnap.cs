using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Moves a point a tool is placing onto something it should meet.</summary>
    public interface ISnap
    {
        string Name { get; }

        bool Enabled { get; set; }

        void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject);
    }
}
