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

    /// <summary>Joins a moved object's connection point to another object's point.</summary>
    [Serializable]
    public class Connection
    {
        public Connection(ConnectionPoint sourceConnectionPoint, ConnectionPoint targetConnectionPoint)
        {
            this.SourceConnectionPoint = sourceConnectionPoint;
            this.TargetConnectionPoint = targetConnectionPoint;
        }

        public ConnectionPoint SourceConnectionPoint { get; private set; }

        public ConnectionPoint TargetConnectionPoint { get; private set; }
    }
}
