/*
 * Draws an image's stored bytes into a rectangle in model space, and uses that rectangle as the
 * model bounds for the world-bounds and hit-test logic in DrawObject.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Renvizo.Drawing
{
    [Serializable]
    public class ImageDrawObject : DrawObject
    {
        public ImageDrawObject(Image image, RectangleF rectangle)
        {
            this.Image = image;
            this.Rectangle = rectangle;
        }

        [Browsable(false)]
        public Image Image { get; private set; }

        public RectangleF Rectangle { get; set; }

        protected override RectangleF GetModelBounds()
        {
            return this.Rectangle;
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            // The bytes are decoded anew on every draw and the bitmap is disposed right after; the
            // pen goes unused.
            using (System.Drawing.Image bitmap = this.Image.ToBitmap())
            {
                graphics.DrawImage(bitmap, this.Rectangle);
            }
        }
    }
}
