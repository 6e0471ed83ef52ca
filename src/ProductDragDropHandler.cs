using System.Drawing;
using System.Windows.Forms;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Drawing.Design.Commands;
using Renvizo.Project;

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
            this.Place(new ProductInstance(product, product.Description), point);
        }

        /// <summary>Loads the instance's symbol through the audio viewer and adds it, undoably.</summary>
        protected void Place(ProductInstance productInstance, PointF point)
        {
            AudioViewer audioViewer = (AudioViewer)this.viewer;
            DrawingView symbol = audioViewer.LoadDrawing(productInstance.Product);
            if (symbol == null)
            {
                return;
            }
            ProductInstanceDrawObjectCollection drawObject = new ProductInstanceDrawObjectCollection() { ProductInstance = productInstance };
            drawObject.SetDrawing(symbol);
            RectangleF bounds = drawObject.BoundingRectangle;
            drawObject.Translate(point.X - (bounds.Left + bounds.Width / 2), point.Y - (bounds.Top + bounds.Height / 2));
            SelectionCollection added = new SelectionCollection();
            added.Add(drawObject);
            audioViewer.CommandManager.Do(new AddDrawObjects(audioViewer, added, true));
        }
    }
}
