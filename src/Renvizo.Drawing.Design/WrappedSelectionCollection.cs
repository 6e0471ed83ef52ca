/*
 * Shows a selection in the property grid as two read-only values, its object count and its
 * bounding rectangle. Both are read from the selection each time the grid asks.
 */
using System.ComponentModel;
using System.Drawing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Property-grid face of a selection too large to merge: how many objects and where.</summary>
    public class WrappedSelectionCollection
    {
        private readonly SelectionCollection selection;

        public WrappedSelectionCollection(SelectionCollection selection)
        {
            this.selection = selection;
        }

        /// <summary>
        /// Both properties sit in one grid category; Bounds has no DisplayName, so it is labelled
        /// with its own property name.
        /// </summary>
        [Category("General Information")]
        [DisplayName("Selected Count")]
        public int Count
        {
            get { return this.selection.Count; }
        }

        [Category("General Information")]
        public RectangleF Bounds
        {
            get { return this.selection.BoundingRectangle; }
        }
    }
}
