using System;

namespace Renvizo.Drawing
{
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
