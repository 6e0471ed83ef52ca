using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Renvizo.Drawing.Design
{
    /// <summary>Prints a viewer's drawing on one page, fitted to the page's margins.</summary>
    public class ViewerPrintDocument : PrintDocument
    {
        public ViewerPrintDocument(Viewer viewer)
        {
            this.Viewer = viewer;
        }

        public Viewer Viewer { get; private set; }

        /// <summary>Gets or sets whether the drawing prints in black only.</summary>
        public bool Monochrome { get; set; }

        /// <summary>The matrix that fits the displayed drawing's bounds in the margin bounds, centred.</summary>
        public Matrix2d GetPageMatrix(RectangleF marginBounds)
        {
            RectangleF bounds = Viewer.GetDisplayedBounds(this.Viewer.View.DrawObjects);
            float scale = Math.Min(marginBounds.Width / Math.Max(1, bounds.Width), marginBounds.Height / Math.Max(1, bounds.Height));
            Matrix2d matrix = new Matrix2d();
            matrix.Translate(marginBounds.Left + marginBounds.Width / 2, marginBounds.Top + marginBounds.Height / 2);
            matrix.Scale(scale, scale);
            matrix.Translate(-(bounds.Left + bounds.Width / 2), -(bounds.Top + bounds.Height / 2));
            return matrix;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            if (this.Viewer.View != null)
            {
                e.Graphics.SetClip(e.MarginBounds);
                this.Viewer.View.DrawObjects.Draw(e.Graphics, this.GetPageMatrix(e.MarginBounds), this.Monochrome);
            }
            e.HasMorePages = false;
        }
    }
}
