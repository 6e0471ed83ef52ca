/*
 * A property-grid view of a font. Each setter builds a new Font from the current one and stores it
 * in OriginalFont, then calls the supplied callback with this wrapper as sender. The caller reads
 * the new font back from OriginalFont. Size is shown multiplied by a scale taken from the text's
 * matrix, and an edited size is divided by that scale before it is stored.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Shows a font's name, size and style; an edit makes a new font and reports it. The size is
    /// shown as the text's matrix scales it.
    /// </summary>
    [TypeConverter(typeof(WrappedObjectConverter<WrappedFont>))]
    public class WrappedFont : WrappedObject
    {
        private readonly PropertyChangedEventHandler onPropertyChanged;
        /// <summary>
        /// A length taken from the matrix, fixed at construction. Later changes to the matrix do
        /// not update it.
        /// </summary>
        private readonly float scale;

        public WrappedFont(Font font, PropertyChangedEventHandler onPropertyChanged, Matrix2d matrix)
        {
            this.OriginalFont = font;
            this.onPropertyChanged = onPropertyChanged;
            float[] elements = matrix.Elements;
            // The scale is the length of the vector (elements[2], elements[3]). For example, a
            // matrix that scales uniformly by 2 has elements 0 and 2, giving a scale of 2, so a
            // 10-point font shows as 20.
            this.scale = (float)Math.Sqrt(elements[2] * elements[2] + elements[3] * elements[3]);
        }

        [Browsable(false)]
        public Font OriginalFont { get; set; }

        public string Name
        {
            get { return this.OriginalFont.Name; }
            // A new name keeps the current size, style and unit.
            set { this.Change("Name", new Font(value, this.OriginalFont.Size, this.OriginalFont.Style, this.OriginalFont.Unit)); }
        }

        public float Size
        {
            get { return this.OriginalFont.Size * this.scale; }
            // The entered size is divided back by the scale. With a scale of 2, entering 30 stores
            // a 15-point font, which then shows as 30.
            set { this.Change("Size", new Font(this.OriginalFont.FontFamily, value / this.scale, this.OriginalFont.Style, this.OriginalFont.Unit)); }
        }

        public bool Bold
        {
            get { return this.OriginalFont.Bold; }
            // Font(Font, FontStyle) keeps the family and size. Only the Bold bit is set or
            // cleared, so other style bits such as Italic survive.
            set { this.Change("Bold", new Font(this.OriginalFont, value ? this.OriginalFont.Style | FontStyle.Bold : this.OriginalFont.Style & ~FontStyle.Bold)); }
        }

        public bool Italic
        {
            get { return this.OriginalFont.Italic; }
            set { this.Change("Italic", new Font(this.OriginalFont, value ? this.OriginalFont.Style | FontStyle.Italic : this.OriginalFont.Style & ~FontStyle.Italic)); }
        }

        public override string ToString(CultureInfo culture)
        {
            return string.Format(culture, "{0}, {1}", this.Name, this.Size);
        }

        /// <summary>
        /// The new font is stored before the callback runs, so a handler that reads OriginalFont
        /// sees the change.
        /// </summary>
        private void Change(string propertyName, Font font)
        {
            this.OriginalFont = font;
            if (this.onPropertyChanged != null)
            {
                this.onPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
