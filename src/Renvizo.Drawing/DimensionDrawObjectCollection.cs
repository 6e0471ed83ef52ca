/*
 * Builds a dimension as a group of two children, a Line and a TextDrawObject placed at its
 * midpoint, and keeps the label matched to the measured length. SetPoints creates the children and
 * then calls SetDisplayUnits, which reformats the text through DrawingUnitsConverter.Format.
 * Length and Text read back whichever Line and TextDrawObject children come first in the list.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>A measured line with its length written beside it in its own units.</summary>
    [Serializable]
    public class DimensionDrawObjectCollection : DrawObjectCollection
    {
        public DimensionDrawObjectCollection()
        {
            // Millimetres to one decimal place until SetDisplayUnits is called; these are the only
            // places the two properties are set apart from that method.
            this.DisplayUnits = DrawingUnits.Millimeters;
            this.DisplayPrecision = 1;
        }

        [Browsable(false)]
        public DrawingUnits DisplayUnits { get; private set; }

        [Browsable(false)]
        public int DisplayPrecision { get; private set; }

        /// <summary>Gets the length in world units.</summary>
        public float Length
        {
            get
            {
                // The distance is taken between the line's stored points, which are in the line's
                // model space, so it matches world length only while the line's own matrix does
                // not scale it.
                Line line = this.Children.Find(child => child is Line) as Line;
                return line == null ? 0 : Utils.Distance(line.StartPoint, line.EndPoint);
            }
        }

        public string Text
        {
            get
            {
                TextDrawObject text = this.Children.Find(child => child is TextDrawObject) as TextDrawObject;
                // Null when the group has no text child.
                return text == null ? null : text.Text;
            }
        }

        /// <summary>
        /// Stores the units and rewrites the label, so later edits to the line need another call
        /// here for the text to follow. Example: a length of 1000 with Millimeters and precision 1
        /// formats as 1000 / 10 = "100.0 mm".
        /// </summary>
        public void SetDisplayUnits(DrawingUnits units, int precision)
        {
            this.DisplayUnits = units;
            this.DisplayPrecision = precision;
            TextDrawObject text = this.Children.Find(child => child is TextDrawObject) as TextDrawObject;
            if (text != null)
            {
                text.Text = DrawingUnitsConverter.Format(this.Length, units, precision, true);
                text.InvalidateBoundingRectangle();
            }
        }

        public override void SetPoints(PointF[] points)
        {
            Line line = new Line();
            TextDrawObject text = new TextDrawObject();
            // The children are added before their points are set, so their ToModel conversion goes
            // through this collection's matrix as their parent.
            this.Add(line);
            this.Add(text);
            line.SetPoints(points);
            PointF start = points[0];
            PointF end = points[points.Length - 1];
            // The label sits at the midpoint of the first and last points; for (0,0) and (1000,0)
            // that is (500,0).
            text.SetPoints(new PointF[] { new PointF((start.X + end.X) / 2, (start.Y + end.Y) / 2) });
            // Writes the first label using the units and precision held at this moment.
            this.SetDisplayUnits(this.DisplayUnits, this.DisplayPrecision);
        }
    }
}
