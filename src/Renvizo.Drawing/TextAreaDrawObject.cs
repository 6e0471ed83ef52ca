using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>Text wrapped inside a rectangle.</summary>
    [Serializable]
    public class TextAreaDrawObject : DrawObject
    {
        public TextAreaDrawObject()
        {
            this.Text = "Text";
            this.Height = 25;
        }

        public string Text { get; set; }

        public RectangleF Rectangle { get; set; }

        public float Height { get; set; }

        protected override RectangleF GetModelBounds()
        {
            return this.Rectangle;
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            using (Font font = new Font("Arial", Math.Max(0.1F, this.Height), GraphicsUnit.Pixel))
            using (SolidBrush brush = new SolidBrush(pen.Color))
            {
                graphics.DrawString(this.Text, font, brush, this.Rectangle);
            }
        }
    }
}
