/*
 * A property-grid view of a pen. Each edit clones the current pen, changes the clone, stores it in
 * OriginalPen and calls the supplied callback with this wrapper as sender. The Pen instance that
 * was passed in is never changed.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Shows a pen's colour, width and dash style; an edit makes a new pen and reports it.</summary>
    public class WrappedPen : WrappedObject
    {
        private readonly PropertyChangedEventHandler onPropertyChanged;

        public WrappedPen(Pen pen, PropertyChangedEventHandler onPropertyChanged)
        {
            this.OriginalPen = pen;
            this.onPropertyChanged = onPropertyChanged;
        }

        [Browsable(false)]
        public Pen OriginalPen { get; set; }

        public Color Color
        {
            get { return this.OriginalPen.Color; }
            set { this.Change("Color", pen => pen.Color = value); }
        }

        public float Width
        {
            get { return this.OriginalPen.Width; }
            set { this.Change("Width", pen => pen.Width = value); }
        }

        public DashStyle DashStyle
        {
            get { return this.OriginalPen.DashStyle; }
            set { this.Change("DashStyle", pen => pen.DashStyle = value); }
        }

        public override string ToString(CultureInfo culture)
        {
            // Color.Name gives a known colour's name, or the ARGB value in hex for other colours.
            return string.Format(culture, "{0}, {1}, {2}", this.Color.Name, this.Width, this.DashStyle);
        }

        /// <summary>
        /// Every setter goes through here. The lambda changes only the clone, so any other holder
        /// of the previous Pen instance keeps its old values.
        /// </summary>
        private void Change(string propertyName, System.Action<Pen> change)
        {
            Pen pen = (Pen)this.OriginalPen.Clone();
            change(pen);
            // The clone replaces OriginalPen before notifying, so the callback reads the edited
            // pen from it.
            this.OriginalPen = pen;
            if (this.onPropertyChanged != null)
            {
                this.onPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
