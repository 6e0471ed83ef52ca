/*
 * A shown WinForms form, 800 by 600, with an AudioViewer docked over a new AudioView whose current
 * layer is a fresh "Front View" layer. The form is shown and its pending messages are handled
 * before zoom is set to 1, so the tests start from a known scale. Dispose disposes the form and
 * the viewer with it. The assembly attribute turns off parallel test runs, since the tests create
 * real forms and share Application state. Symbol and AddLine are the shared helpers for symbol
 * bytes and lines.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Renvizo.Audio;
using Renvizo.Audio.Design;
using Renvizo.Drawing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renvizo.Audio.Design.Tests
{
    /// <summary>A form with an AudioViewer on an AudioView, loaded as the example host loads it.</summary>
    public sealed class Host : IDisposable
    {
        public Host()
        {
            this.Form = new Form() { ClientSize = new Size(800, 600) };
            this.View = new AudioView() { Title = "Test", Environment = new Renvizo.Project.Environment(Guid.NewGuid(), "Rack") };
            this.Layer = this.View.Layers.Add("Front View");
            this.View.CurrentLayer = this.Layer;
            this.Viewer = new AudioViewer() { Dock = DockStyle.Fill, AudioView = this.View };
            this.Form.Controls.Add(this.Viewer);
            this.Form.Show();
            // Lets the newly shown form handle its pending messages, such as layout, before zoom
            // is set.
            Application.DoEvents();
            this.Viewer.Zoom = 1;
        }

        public Form Form { get; private set; }

        public AudioViewer Viewer { get; private set; }

        public AudioView View { get; private set; }

        public Layer Layer { get; private set; }

        public static byte[] Symbol(params string[] lines)
        {
            // The "SDPS01" header comes first and every line ends with a newline; Symbol("a", "b")
            // gives "SDPS01\na\nb\n".
            return Encoding.UTF8.GetBytes("SDPS01\n" + string.Join("\n", lines) + "\n");
        }

        public Line AddLine(float x1, float y1, float x2, float y2)
        {
            // The line goes on the host's layer, which is also the view's current layer.
            Line line = new Line() { StartPoint = new PointF(x1, y1), EndPoint = new PointF(x2, y2), Layer = this.Layer };
            this.View.DrawObjects.Add(line);
            return line;
        }

        public void Dispose()
        {
            this.Form.Dispose();
        }
    }
}
