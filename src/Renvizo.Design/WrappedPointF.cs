/*
 * Wraps a copy of a PointF so the grid can edit X and Y separately. Each setter changes the stored
 * copy and then invokes the callback. The callback takes no arguments, so the changed point
 * reaches it only through OriginalPoint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Renvizo.Design
{
    /// <summary>
    /// Shows a PointF's X and Y, calling back when either is edited; the callback records the
    /// edit, so the property grid records none of its own.
    /// </summary>
    public class WrappedPointF : WrappedObject
    {
        public delegate void OnPointChanged();

        private readonly OnPointChanged onPointChangedDelegate;

        /// <summary>
        /// Holds its own copy of the point, since PointF is a struct; edits through X and Y change
        /// this copy, not the point it was built from.
        /// </summary>
        [Browsable(false)]
        public PointF OriginalPoint;

        public WrappedPointF(PointF point, OnPointChanged onPointChangedDelegate)
        {
            this.OriginalPoint = point;
            this.onPointChangedDelegate = onPointChangedDelegate;
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property after an edit, so the
        /// parent's text such as "X: 3, Y: 4" updates too.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [SuppressPropertyValueChangedCommand(true)]
        public float X
        {
            get { return this.OriginalPoint.X; }
            set
            {
                this.OriginalPoint.X = value;
                this.Changed();
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [SuppressPropertyValueChangedCommand(true)]
        public float Y
        {
            get { return this.OriginalPoint.Y; }
            set
            {
                this.OriginalPoint.Y = value;
                this.Changed();
            }
        }

        public override string ToString(CultureInfo culture)
        {
            return string.Format(culture, "X: {0}, Y: {1}", this.X, this.Y);
        }

        private void Changed()
        {
            if (this.onPointChangedDelegate != null)
            {
                this.onPointChangedDelegate();
            }
        }
    }
}
