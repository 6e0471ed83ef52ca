/*
 * A cable is a group built from its points. SetPoints adds a bridged polyline path that copies the
 * cable's pen colour and width, then adds connection points at the first and last point.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Renvizo.Design;
using Renvizo.Drawing.Design;

namespace Renvizo.Drawing
{
    /// <summary>A cable: its path, a connection point at each end, and any labels.</summary>
    [Serializable]
    [TypeDescriptionProvider(typeof(CableTypeDescriptionProvider))]
    public class Cable : DrawObjectCollection
    {
        [Browsable(false)]
        public BridgedPolyLineDrawObject Path
        {
            // The first BridgedPolyLineDrawObject child. The as-cast yields null if there is none.
            get { return this.Children.Find(child => child is BridgedPolyLineDrawObject) as BridgedPolyLineDrawObject; }
        }

        /// <summary>
        /// points must hold at least one element, because points[0] and the last element are read
        /// for the two ends.
        /// </summary>
        public override void SetPoints(PointF[] points)
        {
            BridgedPolyLineDrawObject path = new BridgedPolyLineDrawObject();
            path.PenColor = this.PenColor;
            path.PenWidth = this.PenWidth;
            this.Add(path);
            path.SetPoints(points);
            // The end points are converted with ToModel before they are added as connection
            // points.
            this.AddConnectionPoint(this.ToModel(points[0]));
            this.AddConnectionPoint(this.ToModel(points[points.Length - 1]));
        }
    }
}
