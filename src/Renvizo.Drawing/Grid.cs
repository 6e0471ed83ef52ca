using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>The drawing grid: its step, and how many snap positions lie in each step.</summary>
    [Serializable]
    public class Grid
    {
        public Grid()
        {
            this.Increment = new PointF(50, 50);
            this.NumberOfSnaps = new PointF(1, 1);
        }

        public PointF Increment { get; set; }

        public PointF NumberOfSnaps { get; set; }
    }
}
