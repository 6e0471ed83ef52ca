/*
 * Accepts drag data that carries archived draw objects and adds them, centred on the drop point,
 * as one AddDrawObjects command.
 */
using System.Drawing;
using System.Windows.Forms;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Drawing.Design
{
    /// <summary>Drops archived draw objects (the clipboard format) with their centre at the drop point.</summary>
    public class SerializedDragDropHandler : IDragDropHandler
    {
        public bool CanDrop(IDataObject data)
        {
            return data != null && data.GetDataPresent(Viewer.ClipboardFormat);
        }

        public void Drop(Viewer viewer, IDataObject data, PointF point)
        {
            SelectionCollection dropped = Viewer.Deserialize(data.GetData(Viewer.ClipboardFormat) as byte[]);
            RectangleF bounds = dropped.BoundingRectangle;
            Matrix2d matrix = new Matrix2d();
            // Bounds (0,0,10,20) dropped at (100,100) translate by (95,90), which puts their
            // centre (5,10) on the drop point.
            matrix.Translate(point.X - (bounds.Left + bounds.Width / 2), point.Y - (bounds.Top + bounds.Height / 2));
            dropped.Transform(matrix);
            viewer.CommandManager.Do(new AddDrawObjects(viewer, dropped, true));
        }
    }
}
