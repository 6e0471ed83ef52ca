/*
 * On a left click that hits a cable, builds a text label named after the cable and adds it to the
 * cable at the click point. The addition goes through the view's command manager, so it can be
 * undone.
 */
using System.Drawing;
using System.Windows.Forms;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>A click on a cable adds a label with the cable's name where it was clicked.</summary>
    public class CableLabelTool : ToolBase
    {
        public override void MouseDown(Viewer viewer, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            PointF point = ToWorld(viewer, e.Location);
            // A click that hits nothing, or hits an object that is not a cable, does nothing.
            Cable cable = viewer.HitTest(point, false) as Cable;
            if (cable != null)
            {
                Attribute name = cable.ExtraDataCollection["Name"];
                TextDrawObject label = new TextDrawObject();
                // Falls back to "Cable" when the cable has no Name entry or that entry's value is
                // null.
                label.Text = name != null && name.Value != null ? name.Value.ToString() : "Cable";
                label.Height = viewer.DefaultDrawingFont.Size;
                label.PenColor = viewer.DefaultFontColor;
                label.Layer = cable.Layer;
                viewer.CommandManager.Do(new AddLabelCommand(cable, label, point));
                viewer.Invalidate();
            }
        }

        private class AddLabelCommand : Command
        {
            private readonly Cable cable;
            private readonly TextDrawObject label;
            private readonly PointF point;

            public AddLabelCommand(Cable cable, TextDrawObject label, PointF point)
            {
                this.cable = cable;
                this.label = label;
                this.point = point;
            }

            public override void Do()
            {
                this.cable.Add(this.label);
                // The label is positioned after it is added, on every Do, so a redo places it at
                // the same click point again.
                this.label.SetPoints(new PointF[] { this.point });
            }

            public override void Undo()
            {
                this.cable.Remove(this.label);
            }
        }
    }
}
