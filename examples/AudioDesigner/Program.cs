/*
 * Builds a small rack-drawing editor and runs it on the WinForms message loop. Main registers a
 * project service and a units service on the application, then creates three products, each tied
 * to a symbol file, and an audio view with one layer. It docks an AudioViewer and a PropertyGrid
 * on a form and keeps the grid's selection in step with the viewer. The example instances are
 * added only once the form is shown. CreateMenu builds a menu that offers Undo and lists the
 * viewer's commands, rebuilt each time the menu opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Renvizo;
using Renvizo.Audio;
using Renvizo.Audio.Design;
using Renvizo.Drawing;
using Renvizo.Project;
using Renvizo.Project.Design;
using PropertyGrid = Renvizo.Audio.Design.PropertyGrid;

namespace AudioDesigner
{
    /// <summary>
    /// The host the library expects: the application object with its services, a product
    /// provider over the example symbols, the project's product instances and an audio view,
    /// shown in an AudioViewer beside the project's PropertyGrid.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            RenvizoProjectApplication application = new RenvizoProjectApplication();
            // ProductInstanceDrawObjectTypeDescriptionProvider finds IProjectService through the
            // current application and returns no wrapper when none is registered, so the grid
            // needs this service before it can show a symbol's attributes.
            application.ServiceContainer.AddService(typeof(IProjectService), new ProjectService());
            application.ServiceContainer.AddService(typeof(IDrawingUnitsService), new DrawingUnitsService());

            // The Guid is the key under which ProductProvider stores the symbol file name, and
            // GetSymbol looks it up by the same key.
            Product rack = new Product(new Guid("6a1f0c7e-1c8e-4d53-9d1b-2f64f51a0001"), "Rack enclosure, 2U", "RK-2", "Renvizo Examples");
            Product amplifier = new Product(new Guid("6a1f0c7e-1c8e-4d53-9d1b-2f64f51a0002"), "Power amplifier", "PA-400", "Renvizo Examples");
            Product panel = new Product(new Guid("6a1f0c7e-1c8e-4d53-9d1b-2f64f51a0003"), "Blank panel", "BP-1", "Renvizo Examples");
            ProductProvider productProvider = new ProductProvider();
            // The file names are resolved against a Symbols folder beside the executable. An
            // unknown product makes GetSymbol return null, and a missing file makes
            // File.ReadAllBytes throw.
            productProvider.Add(rack, "rack.sdps01");
            productProvider.Add(amplifier, "amplifier.sdps01");
            productProvider.Add(panel, "panel.sdps01");

            AudioView view = new AudioView() { Title = "Example rack", Environment = new Renvizo.Project.Environment(Guid.NewGuid(), "Rack elevation") };
            // The name "Front View" matches AudioViewSettings.Apply's pattern of face name plus "
            // View". The view hooks LayerAdded to Apply, so this layer is shown only while the
            // face is Front.
            view.CurrentLayer = view.Layers.Add("Front View");
            ProductInstanceCollection productInstances = new ProductInstanceCollection();

            Form form = new Form() { Text = "Audio Designer", Width = 1100, Height = 750 };
            AudioViewer viewer = new AudioViewer() { Dock = DockStyle.Fill, AudioView = view, ProductProvider = productProvider, ProductInstances = productInstances };
            PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Right, Width = 320, Viewer = viewer };
            // Two routes feed the grid: selection changes made in the view, and the selection
            // carried by the viewer's configure event.
            view.Selection.SelectionChanged += delegate { grid.Selection = view.Selection; };
            viewer.OnConfigure += delegate(object sender, Renvizo.Drawing.Design.ConfigureEventArgs e) { grid.Selection = e.Selection; };
            form.Controls.Add(viewer);
            form.Controls.Add(grid);
            form.Controls.Add(CreateMenu(viewer));
            // Instances are added after the form first shows. ZoomToDocument runs after them, so
            // it fits whatever they add.
            form.Shown += delegate
            {
                ProductInstance amplifierInstance = new ProductInstance(amplifier, "Amplifier 1");
                // The panel goes in as an accessory of the amplifier, not as a top-level project
                // instance; only the rack and the amplifier are in productInstances.
                amplifierInstance.Accessories.Add(new ProductInstance(panel, "Panel 1"));
                productInstances.Add(new ProductInstance(rack, "Rack 1"));
                productInstances.Add(amplifierInstance);
                viewer.ZoomToDocument();
                // The grid starts on the viewer itself rather than on a drawn object.
                grid.SelectedObject = viewer;
            };
            Application.Run(form);
        }

        /// <summary>A menu that runs each of the viewer's commands by name, and Undo.</summary>
        private static MenuStrip CreateMenu(AudioViewer viewer)
        {
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            edit.DropDownItems.Add("Undo", null, delegate
            {
                // CommandManager.Undo only tells the view about the change, so the viewer is
                // repainted here.
                viewer.CommandManager.Undo();
                viewer.Invalidate();
            });
            ToolStripMenuItem commands = new ToolStripMenuItem("Commands");
            // The list is rebuilt on every opening, so each item's Enabled and Checked state
            // reflects the moment the menu opens.
            commands.DropDownOpening += delegate
            {
                commands.DropDownItems.Clear();
                foreach (string command in viewer.Commands.Names)
                {
                    // These two toggles wait for tools that a caller adds to viewer.Tools; the example adds none.
                    if ((command == "ConnectionTool" || command == "PrintAreaSelectionSet") && !viewer.Tools.ContainsKey(command))
                    {
                        continue;
                    }
                    // UpdateAttributes takes the host's cable attribute names, one a line.
                    object[] args = command == "UpdateAttributes" ? new object[] { "Length\r\nColour" } : new object[0];
                    // command and args are fresh for each pass of the loop, so each item's
                    // delegate runs its own command with its own arguments.
                    ToolStripMenuItem item = new ToolStripMenuItem(command, null, delegate { viewer.ExecuteCommand(command, args); });
                    // A null state, meaning the viewer reports none, leaves the item enabled and
                    // unchecked.
                    Renvizo.Design.CommandState state = viewer.UpdateCommand(command);
                    item.Enabled = state == null || state.Enabled;
                    item.Checked = state != null && state.Checked;
                    commands.DropDownItems.Add(item);
                }
            };
            // The placeholder gives the Commands item a drop-down so that DropDownOpening can
            // fire. It is cleared on the first opening.
            commands.DropDownItems.Add("(none)");
            menu.Items.Add(edit);
            menu.Items.Add(commands);
            return menu;
        }

        /// <summary>Gives each product's example symbol from the Symbols folder.</summary>
        private class ProductProvider : IProductProvider
        {
            /// <summary>
            /// Maps a product's Guid to a symbol file name. Adding the same product again replaces
            /// its file.
            /// </summary>
            private readonly Dictionary<Guid, string> files = new Dictionary<Guid, string>();

            public void Add(Product product, string file)
            {
                this.files[product.Guid] = file;
            }

            public byte[] GetSymbol(Guid productGuid, Guid environmentGuid)
            {
                string file;
                // Returns null for an unregistered product. The file is read from disk on every
                // call, with nothing cached.
                return this.files.TryGetValue(productGuid, out file) ? File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", file)) : null;
            }
        }

        /// <summary>Keeps each product instance's attributes in memory.</summary>
        private class ProjectService : IProjectService
        {
            /// <summary>
            /// Holds one collection per instance Guid. It is created on first request and then
            /// handed back as the same object, so edits to it persist.
            /// </summary>
            private readonly Dictionary<Guid, AttributeCollection> attributes = new Dictionary<Guid, AttributeCollection>();

            public AttributeCollection GetInstanceAttributes(Guid productInstanceGuid)
            {
                AttributeCollection collection;
                if (!this.attributes.TryGetValue(productInstanceGuid, out collection))
                {
                    collection = new AttributeCollection();
                    // Every new instance starts with a single "Location" attribute set to "Rack
                    // room".
                    collection.Add(new Renvizo.Attribute("Location", "Rack room"));
                    this.attributes[productInstanceGuid] = collection;
                }
                return collection;
            }
        }

        private class DrawingUnitsService : IDrawingUnitsService
        {
            /// <summary>
            /// Lengths are shown in millimetres with one decimal place.
            /// </summary>
            public DrawingUnits DisplayUnits { get; set; } = DrawingUnits.Millimeters;

            public int DisplayPrecision { get; set; } = 1;
        }
    }
}
