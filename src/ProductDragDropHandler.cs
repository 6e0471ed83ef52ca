using System.Drawing;
using System.Windows.Forms;
using Renvizo.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Drawing.Design.Commands;
using Renvizo.Project;
using Renvizo.Project.Design;

namespace Renvizo.Audio.Design
{
    /// <summary>Places a dropped product's symbol, as a new instance, centred on the drop point.</summary>
    public class ProductDragDropHandler : IDragDropHandler
    {
        private readonly Viewer viewer;
        private readonly IProductProvider productProvider;

        public ProductDragDropHandler(Viewer viewer, IProductProvider productProvider)
        {
            this.viewer = viewer;
            this.productProvider = productProvider;
        }

        /// <summary>Gets whether symbols can be had: the viewer's caller set its product provider before it loaded.</summary>
        protected bool HasProvider
        {
            get { return this.productProvider != null; }
        }

        public virtual bool CanDrop(IDataObject data)
        {
            return this.HasProvider && data != null && data.GetDataPresent(typeof(Product));
        }

        public virtual void Drop(Viewer viewer, IDataObject data, PointF point)
        {
            Product product = (Product)data.GetData(typeof(Product));
            ProductInstance productInstance = new ProductInstance(product, product.Description);
            AudioViewer audioViewer = (AudioViewer)this.viewer;
            // The new instance joins the project's instances in the same undo step as its symbol.
            TransactionCommand transaction = audioViewer.CommandManager.BeginTransaction("Drop");
            if (this.Place(productInstance, point) && audioViewer.ProductInstances != null)
            {
                audioViewer.CommandManager.Do(new AddProductInstanceCommand(audioViewer.ProductInstances, productInstance));
            }
            transaction.Commit();
        }

        /// <summary>Loads the instance's symbol through the audio viewer and adds it, undoably; false when it has none.</summary>
        protected bool Place(ProductInstance productInstance, PointF point)
        {
            AudioViewer audioViewer = (AudioViewer)this.viewer;
            DrawingView symbol = audioViewer.LoadDrawing(productInstance.Product);
            if (symbol == null)
            {
                return false;
            }
            ProductInstanceDrawObjectCollection drawObject = new ProductInstanceDrawObjectCollection() { ProductInstance = productInstance };
            drawObject.SetDrawing(symbol);
            RectangleF bounds = drawObject.BoundingRectangle;
            drawObject.Translate(point.X - (bounds.Left + bounds.Width / 2), point.Y - (bounds.Top + bounds.Height / 2));
            SelectionCollection added = new SelectionCollection();
            added.Add(drawObject);
            audioViewer.CommandManager.Do(new AddDrawObjects(audioViewer, added, true));
            return true;
        }
    }
}
