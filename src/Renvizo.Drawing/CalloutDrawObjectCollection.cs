/*
 * A callout is a group of a leader Line and a TextDrawObject, both created by SetPoints. Text
 * reads and writes the text child found among the children.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>A leader line from the point called out to its text.</summary>
    [Serializable]
    public class CalloutDrawObjectCollection : DrawObjectCollection
    {
        [Browsable(false)]
        public TextDrawObject TextObject
        {
            get { return this.Children.Find(child => child is TextDrawObject) as TextDrawObject; }
        }

        public string Text
        {
            // Reads null while there is no text child, for example before SetPoints has run.
            get { return this.TextObject == null ? null : this.TextObject.Text; }
            set
            {
                // The setter has no null check. It needs the text child that SetPoints creates.
                this.TextObject.Text = value;
                // The bounds are invalidated because new text can change the group's size.
                this.InvalidateBoundingRectangle();
            }
        }

        public override void SetPoints(PointF[] points)
        {
            Line leader = new Line();
            TextDrawObject text = new TextDrawObject();
            this.Add(leader);
            this.Add(text);
            leader.SetPoints(points);
            // The text is placed at the leader's last point, which is the end away from the
            // called-out point.
            text.SetPoints(new PointF[] { points[points.Length - 1] });
        }
    }
}
