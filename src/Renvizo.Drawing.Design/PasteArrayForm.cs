/*
 * A fixed dialog with four numeric inputs. The column and row counts run from 1 to 1000 and both
 * start at 2. The user sees the spacings in display units, while OffsetX and OffsetY read and
 * write world units, converted through DrawingUnitsConverter.WorldUnitsPer for the current units,
 * which start as millimeters. The spacings start at the width and height passed in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>Asks how many copies to paste across and down, and how far apart, in display units.</summary>
    public class PasteArrayForm : Form
    {
        private readonly NumericUpDown offsetX = new NumericUpDown();
        private readonly NumericUpDown offsetY = new NumericUpDown();
        private readonly NumericUpDown countX = new NumericUpDown();
        private readonly NumericUpDown countY = new NumericUpDown();
        private DrawingUnits displayUnits = DrawingUnits.Millimeters;

        public PasteArrayForm(float width, float height)
        {
            this.Text = "Paste Array";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ClientSize = new Size(260, 170);
            this.AddRow("Columns:", this.countX, 0);
            this.AddRow("Rows:", this.countY, 1);
            this.AddRow("Column spacing:", this.offsetX, 2);
            this.AddRow("Row spacing:", this.offsetY, 3);
            foreach (NumericUpDown count in new NumericUpDown[] { this.countX, this.countY })
            {
                count.Minimum = 1;
                count.Maximum = 1000;
                count.Value = 2;
            }
            // The spacings are limited to ±1000000 display units, so a world width or height that
            // converts past that makes the setter throw.
            foreach (NumericUpDown offset in new NumericUpDown[] { this.offsetX, this.offsetY })
            {
                offset.Minimum = -1000000;
                offset.Maximum = 1000000;
            }
            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(90, 135) };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(175, 135) };
            this.Controls.Add(ok);
            this.Controls.Add(cancel);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // These are set only after the limits above, since a value outside the default
            // NumericUpDown range of 0 to 100 would be rejected.
            this.OffsetX = width;
            this.OffsetY = height;
        }

        public DrawingUnits DisplayUnits
        {
            get { return this.displayUnits; }
            set
            {
                // Reading the spacings in world units before switching, and writing them back
                // after, keeps the distance and changes only the number shown. For example, were
                // WorldUnitsPer 1 for the old unit and 10 for the new one, a shown 50 would become
                // 5.
                float x = this.OffsetX;
                float y = this.OffsetY;
                this.displayUnits = value;
                this.OffsetX = x;
                this.OffsetY = y;
            }
        }

        public int DisplayPrecision
        {
            get { return this.offsetX.DecimalPlaces; }
            // Both inputs share the precision, negative values count as 0, and the getter reads it
            // from the column input.
            set { this.offsetX.DecimalPlaces = this.offsetY.DecimalPlaces = Math.Max(0, value); }
        }

        /// <summary>Gets the column spacing in world units.</summary>
        public float OffsetX
        {
            // The shown value is multiplied by the world units per display unit; the private
            // setter divides by the same factor.
            get { return (float)((double)this.offsetX.Value * DrawingUnitsConverter.WorldUnitsPer(this.displayUnits)); }
            private set { this.offsetX.Value = (decimal)(value / DrawingUnitsConverter.WorldUnitsPer(this.displayUnits)); }
        }

        public float OffsetY
        {
            get { return (float)((double)this.offsetY.Value * DrawingUnitsConverter.WorldUnitsPer(this.displayUnits)); }
            private set { this.offsetY.Value = (decimal)(value / DrawingUnitsConverter.WorldUnitsPer(this.displayUnits)); }
        }

        public int CountX
        {
            get { return (int)this.countX.Value; }
        }

        public int CountY
        {
            get { return (int)this.countY.Value; }
        }

        private void AddRow(string label, NumericUpDown input, int row)
        {
            this.Controls.Add(new Label() { Text = label, Location = new Point(10, 12 + row * 30), AutoSize = true });
            // Rows are 30 pixels apart, so row 3 puts its label at y 102 and its input at y 100.
            input.Location = new Point(130, 10 + row * 30);
            input.Width = 120;
            this.Controls.Add(input);
        }
    }
}
