using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>One line of text whose top left is at Position; Height is the em height.</summary>
    [Serializable]
    public class TextDrawObject : DrawObject
    {
        /// <summary>The width of an average character as a share of the em height.</summary>
        public const float CharacterWidthRatio = 0.6F;

        public TextDrawObject()
        {
            this.Text = "Text";
            this.Height = 25;
            this.FontName = "Arial";
        }

        public string Text { get; set; }

        public PointF Position { get; set; }

        public float Height { get; set; }

        public string FontName { get; set; }

        public override void SetPoints(PointF[] points)
        {
            this.Position = this.ToModel(points[0]);
            this.InvalidateBoundingRectangle();
        }

        protected override RectangleF GetModelBounds()
        {
            int length = Math.Max(1, this.Text == null ? 0 : this.Text.Length);
            return new RectangleF(this.Position, new SizeF(length * this.Height * CharacterWidthRatio, this.Height));
        }

        protected override void DrawModel(Graphics graphics, Pen pen, bool monochrome)
        {
            using (Font font = new Font(this.FontName, Math.Max(0.1F, this.Height), GraphicsUnit.Pixel))
            using (SolidBrush brush = new SolidBrush(pen.Color))
            {
                graphics.DrawString(this.Text, font, brush, this.Position);
            }
        }
    }
}
