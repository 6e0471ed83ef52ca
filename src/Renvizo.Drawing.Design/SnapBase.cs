/*
 * Base for snaps: it holds a fixed Name, an Enabled flag that starts false, and a Snap that leaves
 * both ref values unchanged.
 */
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    public abstract class SnapBase : ISnap
    {
        protected SnapBase(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public bool Enabled { get; set; }

        public virtual void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject)
        {
        }
    }
}
