/*
 * On a left click, asks for an image file and reads it whole. It then adds, through an undoable
 * command, an image object whose top-left corner is the clicked world point, and raises
 * OnImageAdded with the new object.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Drawing.Design
{
    /// <summary>A click asks for an image file and places the image there at its own pixel size.</summary>
    public class ImageTool : ToolBase
    {
        public event EventHandler<ImageEventArgs> OnImageAdded;

        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            using (OpenFileDialog dialog = new OpenFileDialog() { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif" })
            {
                if (dialog.ShowDialog(viewer) == DialogResult.OK)
                {
                    // The location is that of the mouse-down event, not where the cursor is after
                    // the dialog closes.
                    this.AddImage(viewer, File.ReadAllBytes(dialog.FileName), ToWorld(viewer, e.Location));
                }
            }
        }

        private void AddImage(Viewer viewer, byte[] data, PointF point)
        {
            Image image = new Image(data);
            SizeF size;
            // The bitmap exists only to measure the pixel size and is disposed right after.
            using (System.Drawing.Image bitmap = image.ToBitmap())
            {
                // Dividing by the zoom makes the image cover its own pixel count on screen:
                // 400×300 pixels at zoom 2 give a 200×150 world rectangle.
                size = new SizeF(bitmap.Width / viewer.Zoom, bitmap.Height / viewer.Zoom);
            }
            ImageDrawObject drawObject = new ImageDrawObject(image, new RectangleF(point, size)) { Layer = viewer.View.CurrentLayer };
            SelectionCollection added = new SelectionCollection();
            added.Add(drawObject);
            viewer.CommandManager.Do(new AddDrawObjects(viewer, added, true));
            if (this.OnImageAdded != null)
            {
                this.OnImageAdded(this, new ImageEventArgs(drawObject));
            }
        }
    }

    public class ImageEventArgs : EventArgs
    {
        public ImageEventArgs(ImageDrawObject drawObject)
        {
            this.DrawObject = drawObject;
        }

        public ImageDrawObject DrawObject { get; private set; }
    }
}
