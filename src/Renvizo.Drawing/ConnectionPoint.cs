using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>A point of a draw object, in its model space, where other objects connect.</summary>
    [Serializable]
    public class ConnectionPoint
    {
        public ConnectionPoint(DrawObject owner, PointF position)
        {
            this.Owner = owner;
            this.Position = position;
        }

        public DrawObject Owner { get; private set; }

        public PointF Position { get; private set; }

        public PointF WorldPosition
        {
            get { return Utils.TransformPoint(this.Owner.ModelToWorld, this.Position); }
        }
    }
}
