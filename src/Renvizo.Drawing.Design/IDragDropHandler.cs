using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>Places data dropped on a viewer at the world point it was dropped on.</summary>
    public interface IDragDropHandler
    {
        bool CanDrop(IDataObject data);

        void Drop(Viewer viewer, IDataObject data, PointF point);
    }
}
