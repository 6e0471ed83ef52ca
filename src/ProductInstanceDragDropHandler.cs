/*
 * Accepts an existing ProductInstance instead of a Product. It places that instance's symbol
 * through the base class's Place, centred on the drop point. Unlike a product drop, it opens no
 * transaction and adds no instance to the project, so the only undo step is the symbol's
 * AddDrawObjects.
 */
using System.Drawing;
using System.Windows.Forms;
using Renvizo.Drawing.Design;
using Renvizo.Project;

namespace Renvizo.Audio.Design
{
    /// <summary>Places a dropped product instance's symbol centred on the drop point.</summary>
    public class ProductInstanceDragDropHandler : ProductDragDropHandler
    {
        public ProductInstanceDragDropHandler(Viewer viewer, IProductProvider productProvider)
            : base(viewer, productProvider)
        {
        }

        public override bool CanDrop(IDataObject data)
        {
            return this.HasProvider && data != null && data.GetDataPresent(typeof(ProductInstance));
        }

        public override void Drop(Viewer viewer, IDataObject data, PointF point)
        {
            // When the product has no symbol, Place returns false and nothing is added.
            this.Place((ProductInstance)data.GetData(typeof(ProductInstance)), point);
        }
    }
}
