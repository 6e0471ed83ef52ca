/*
 * Shows the layers found by LayerConverter.GetLayers in a drop-down list and returns the one
 * clicked. With no layers or no editor service, it returns the value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Picks a layer from a drop-down list of the layers in the drawing.</summary>
    public class LayersPropertyGridEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            LayerCollection layers = LayerConverter.GetLayers(context);
            IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (layers == null || service == null)
            {
                return value;
            }
            ListBox list = new ListBox() { BorderStyle = BorderStyle.None };
            foreach (Layer layer in layers)
            {
                list.Items.Add(layer);
            }
            list.SelectedItem = value;
            list.Click += delegate { service.CloseDropDown(); };
            // DropDownControl returns once the drop-down closes, which here happens on a click in
            // the list.
            service.DropDownControl(list);
            // If no item is selected when the drop-down closes, the old value is kept.
            return list.SelectedItem ?? value;
        }
    }
}
