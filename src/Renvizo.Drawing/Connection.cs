using System;

namespace Renvizo.Drawing
{
    /// <summary>Joins another object's connection point (the source) to a moved object's point (the target).</summary>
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
