/*
 * A property-grid wrapper for a cable that adds a Line Color property to the group wrapper's
 * layer, shape count and attributes. Setting the colour writes it to the cable and to the objects
 * its tree holds.
 */
using System.ComponentModel;
using System.Drawing;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Property-grid face of a cable: a group's face with the cable's line colour.</summary>
    public class WrappedCable : WrappedDrawObjectCollection
    {
        public WrappedCable(Cable cable)
            : base(cable)
        {
        }

        [Browsable(false)]
        public new Cable OriginalObject
        {
            // The cast holds because the only constructor passes a Cable to the base, and the base
            // property has a private setter.
            get { return (Cable)base.OriginalObject; }
        }

        [Category("Appearance")]
        [DisplayName("Line Color")]
        [MultipleSelectionBrowsable(true)]
        public Color PenColor
        {
            get { return this.OriginalObject.PenColor; }
            set
            {
                this.OriginalObject.PenColor = value;
                // The cable's own PenColor is set first. Then every object that
                // Viewer.VisitDrawObjectTree reaches from the cable gets the same colour.
                Viewer.VisitDrawObjectTree(this.OriginalObject, drawObject => drawObject.PenColor = value);
            }
        }
    }
}
