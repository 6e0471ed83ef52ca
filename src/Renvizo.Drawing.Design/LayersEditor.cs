/*
 * Opens a modal dialog that lists each layer with its Shown and Locked flags in a grid, and on OK
 * writes the flags back to the same layers in place. The collection passed in is returned as the
 * value, so the property keeps its value while the layers it holds change. Any value that is not a
 * LayerCollection is returned without a dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>A dialog that shows or hides, and locks or unlocks, the drawing's layers.</summary>
    public class LayersEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            LayerCollection layers = value as LayerCollection;
            if (layers == null)
            {
                return value;
            }
            using (Form form = new Form() { Text = "Layers", ClientSize = new Size(300, 280), FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                // Rows cannot be added, so row i always stays the row built for layers[i] in the
                // loop below.
                DataGridView grid = new DataGridView() { Dock = DockStyle.Top, Height = 240, AllowUserToAddRows = false, RowHeadersVisible = false };
                grid.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Layer", ReadOnly = true, Width = 150 });
                grid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Shown", Width = 60 });
                grid.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Locked", Width = 60 });
                foreach (Layer layer in layers)
                {
                    grid.Rows.Add(layer.Name, layer.Displayed, layer.Locked);
                }
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(215, 248) };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Closing the dialog any other way leaves every layer as it was.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    for (int i = 0; i < layers.Count; i++)
                    {
                        layers[i].Displayed = (bool)grid.Rows[i].Cells[1].Value;
                        layers[i].Locked = (bool)grid.Rows[i].Cells[2].Value;
                    }
                }
            }
            return value;
        }
    }
}
