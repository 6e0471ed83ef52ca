/*
 * Exercises how the audio viewer turns products into drawn symbols, driving everything through a
 * disposable Host fixture. Each product gets a fresh GUID and a symbol buffer that Host.Symbol
 * builds from the given script lines, stored in a private Provider that the viewer reads through
 * its ProductProvider property. The tests check where added instances are centred, deletion with a
 * single undo, loading from scripts and gzipped archives and through the LoadDrawing2 hook, symbol
 * text height modes, and how rack connections move side-view symbols. Place puts a loaded symbol
 * on the drawing, and Drag sends a press and a release to the active tool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using Renvizo.Drawing;
using Renvizo.Project;
using Renvizo.Serialization;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class AudioViewerSymbolTests
    {
        [Fact]
        public void AddedInstanceIsCentredOnTheGridWithItsAccessoryAndRemovedAgain()
        {
            using (Host host = new Host())
            {
                // Undocking and fixing the bounds gives the viewer an 800 by 500 client area with
                // its centre at (400, 250). The expected position depends on that centre: 400 - 50
                // = 350, and 250 - 20 = 230, which cuts down to 200 on the 50-unit grid.
                host.Viewer.Dock = DockStyle.None;
                host.Viewer.Bounds = new Rectangle(0, 100, 800, 500);
                var amplifier = new ProductInstance(Product(host, "rect 0 0 100 40"), "Amplifier");
                // The accessory tree is two levels deep, but the assertions look only at the first
                // two children of the drawing.
                amplifier.Accessories.Add(new ProductInstance(Product(host, "rect 0 0 20 10"), "Handles"));
                amplifier.Accessories[0].Accessories.Add(new ProductInstance(Product(host, "rect 0 0 10 10"), "Filter"));
                var instances = new ProductInstanceCollection();
                // The collection is given to the viewer before anything is added to it, and the
                // later Add is what puts symbols on the drawing.
                host.Viewer.ProductInstances = instances;
                instances.Add(amplifier);

                // The client area's centre less the symbol's, cut to whole grid steps.
                Assert.Equal(new RectangleF(350, 200, 100, 40), host.View.DrawObjects.Children[0].BoundingRectangle);
                // The accessory is centred on the product.
                Assert.Equal(new RectangleF(390, 215, 20, 10), host.View.DrawObjects.Children[1].BoundingRectangle);
                // Raising the removal must take away the product's symbol and its accessory's
                // symbol together.
                instances.FireRemoved(amplifier);
                Assert.Empty(host.View.DrawObjects);
            }
        }

        [Fact]
        public void DeleteRemovesSelectedInstancesWithTheirSymbolsInOneUndo()
        {
            using (Host host = new Host())
            {
                var instances = new ProductInstanceCollection();
                host.Viewer.ProductInstances = instances;
                instances.Add(new ProductInstance(Product(host, "rect 0 0 50 40"), "Rack"));
                // Copying the rack and pasting it adds a second symbol that is not a product
                // instance. It must survive when the amplifier is deleted.
                host.View.Selection.Add(host.View.DrawObjects.Children[0]);
                host.Viewer.ExecuteCommand("EditCopy");
                host.Viewer.PasteToCurrentLayer(false);
                var amplifier = new ProductInstance(Product(host, "rect 0 0 100 40"), "Amplifier");
                amplifier.Accessories.Add(new ProductInstance(Product(host, "rect 0 0 20 10"), "Patch panel"));
                instances.Add(amplifier);
                // The snapshot holds rack, pasted rack, amplifier and patch panel in that order,
                // so drawing[2] is the amplifier's symbol.
                var drawing = new List<DrawObject>(host.View.DrawObjects);
                Assert.Equal(4, drawing.Count);
                host.View.Selection.Clear();
                host.View.Selection.Add(drawing[2]);
                // Delete is refused while the viewer lacks focus.
                host.Viewer.Focus();
                Assert.True(host.Viewer.ExecuteCommand("Delete", instances));
                // Deleting the amplifier's symbol with the collection passed in removes the
                // instance and its patch panel symbol, leaving the rack instance, the rack symbol
                // and its pasted copy.
                Assert.Equal(1, instances.Count);
                Assert.Equal(2, host.View.DrawObjects.Count);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Same(amplifier, instances.Last());
                // One undo puts the instance back at the end of the collection and restores every
                // symbol in its old drawing order.
                Assert.Equal(drawing, host.View.DrawObjects);
            }
        }

        [Fact]
        public void LoadDrawingReadsSdps01AndSd72SymbolsAndFallsBack()
        {
            using (Host host = new Host())
            {
                host.Viewer.DefaultFontColor = Color.Red;
                // The script's layer line makes the following line land on the view's "Rear View"
                // layer. The text takes DefaultFontColor while the line stays black.
                DrawingView symbol = host.Viewer.LoadDrawing(Product(host, "layer Rear View", "line 0 0 10 0", "text 0 0 7 Hi"));
                Assert.Same(host.View.Layers["Rear View"], symbol.DrawObjects.Children[0].Layer);
                Assert.Equal(new[] { Color.Black, Color.Red }, new[] { symbol.DrawObjects.Children[0].PenColor, symbol.DrawObjects.Children[1].PenColor });

                var archived = new DrawingView();
                archived.DrawObjects.Add(new Line() { EndPoint = new PointF(5, 5) });
                var memory = new MemoryStream();
                // Disposing the gzip stream finishes the compressed data before ToArray reads it,
                // and MemoryStream.ToArray still works after the stream is closed.
                using (GZipOutputStream gzip = new GZipOutputStream(memory))
                {
                    new ArchiveWriter(gzip).Save(archived);
                }
                Product product = Product(host);
                ((Provider)host.Viewer.ProductProvider).Symbols[product.Guid] = memory.ToArray();
                // With this registration, the stored gzipped archive is read back as the drawing,
                // so the single line keeps its (5, 5) end point.
                UserDefinedProduct.Register(new UserDefinedProduct(product.Guid, true));
                Assert.Equal(new PointF(5, 5), ((Line)Assert.Single(host.Viewer.LoadDrawing(product).DrawObjects)).EndPoint);

                // A product the provider has no symbol for loads as null rather than throwing.
                Assert.Null(host.Viewer.LoadDrawing(new Product(Guid.NewGuid(), "Unknown", "U", "M")));
                product = Product(host, "line 0 0 1 1", "nothing");
                // The unrecognised "nothing" line makes script parsing fail with a
                // FormatException.
                Assert.Throws<FormatException>(() => host.Viewer.LoadDrawing(product));
                // Once the hook is set, the same bad symbol loads as just the hook's single line,
                // so the hook's drawing is used instead of the failed parse.
                host.Viewer.LoadDrawing2 = (buffer, drawing) =>
                {
                    drawing.DrawObjects.Add(new Line());
                    return buffer.Length > 10;
                };
                Assert.Single(host.Viewer.LoadDrawing(product).DrawObjects);
                // Assert.Throws needs exactly Exception here, not a subclass.
                Assert.Throws<Exception>(() => host.Viewer.LoadDrawing(Product(host)));
            }
        }

        [Fact]
        public void SymbolTextModeChangesHowSymbolTextLoads()
        {
            using (Host host = new Host())
            {
                Product product = Product(host, "text 0 0 7 Hi");
                // The lambda reloads the symbol on every call, so each mode change applies to a
                // fresh load of the 7-unit text.
                Func<float> height = () => ((TextDrawObject)host.Viewer.LoadDrawing(product).DrawObjects.Children[0]).Height;
                Assert.Equal(SymbolTextHeightMode.Classic, host.Viewer.NewSymbolTextHeightMode);
                Assert.Equal(10, height(), 4);
                host.Viewer.IsNewSymbolTextModeEnhanced = true;
                Assert.Equal(4.9, height(), 4);
                // The mode is also exposed to designers as a property that reads back as the
                // string "Enhanced".
                Assert.Equal("Enhanced", TypeDescriptor.GetProperties(host.Viewer)["SymbolTextHeightMode"].GetValue(host.Viewer));
                host.Viewer.NewSymbolTextHeightMode = SymbolTextHeightMode.Classic;
                host.Viewer.TextRenderingMode = TextSizeConversionMode.Unchanged;
                Assert.Equal(7, height());
            }
        }

        [Fact]
        public void RackConnectionShiftsTheSideViewLayersAndItsRemovalShiftsThemBack()
        {
            using (Host host = new Host())
            {
                Layer side = host.View.Layers.Add("Side View");
                host.View.Layers.Add("Side View Clearances");
                // The rack has rail targets at x 0 and 500, each at y 0 and 444.5, and a side-view
                // box from x 1000 to 1100.
                Place(host, "layer Front View", "rect 0 0 500 889", "point 0 0", "point 0 444.5", "point 500 0", "point 500 444.5", "layer Side View", "rect 1000 0 100 889");
                // Children[1] is the device's side-view box, which starts at x 1200.
                DrawObject deviceSide = Place(host, "attribute _SwitchedLayers Yes", "layer Front View", "rect 0 1000 500 444.5", "point 0 1000", "point 500 1000", "layer Side View", "rect 1200 1000 50 444.5").Children[1];
                Action<float, int> shifted = (left, connections) =>
                {
                    Assert.Equal(left, deviceSide.BoundingRectangle.Left);
                    Assert.Equal(connections, host.View.Connections.Count);
                };

                // The device's ears snap onto the rack's rails: the pair connects once.
                Drag(host, new Point(250, 1200), new Point(255, 205));
                // Dropping the device by its centre moves its ears onto the rack's upper rails, so
                // its front sits at the origin.
                Assert.Equal(new PointF(0, 0), deviceSide.Parent.BoundingRectangle.Location);
                // Rack side right less device point X (1100 - 0), less rail X less rack side left (0 - 1000).
                shifted(1200 + 2100, 1);
                // Connecting also hides the "Side View" layer.
                Assert.False(side.Displayed);
                Assert.True(host.Viewer.CommandManager.Undo());
                // Undoing the drop removes the connection and puts the side box back at x 1200.
                shifted(1200, 0);

                Drag(host, new Point(250, 1200), new Point(255, 205));
                // Dragging the connected device away breaks the connection and shifts its side box
                // back. Undoing that drag restores both the shift and the connection.
                Drag(host, new Point(250, 200), new Point(250, 1200));
                shifted(1200, 0);
                Assert.True(host.Viewer.CommandManager.Undo());
                shifted(3300, 1);

                // Two columns of targets without rack-unit spacing are no enclosure.
                var plate = new RectangleDrawObject();
                plate.AddConnectionPoint(new PointF(0, 0));
                plate.AddConnectionPoint(new PointF(0, 100));
                plate.AddConnectionPoint(new PointF(500, 0));
                // The plate's three targets form a column of two at x 0 and a lone point at x 500.
                Assert.False(AudioViewer.IsRackEnclosure(AudioViewer.FindModuleTargets(plate)));
            }
        }

        /// <summary>
        /// Reuses the viewer's Provider when one is already installed, so every product in a test
        /// resolves through one dictionary. Each call uses a new GUID, so symbols never overwrite
        /// each other.
        /// </summary>
        private static Product Product(Host host, params string[] lines)
        {
            Provider provider = host.Viewer.ProductProvider as Provider ?? new Provider();
            host.Viewer.ProductProvider = provider;
            Product product = new Product(Guid.NewGuid(), "Product", "P1", "Maker");
            provider.Symbols[product.Guid] = Host.Symbol(lines);
            return product;
        }

        /// <summary>
        /// The returned collection's Children are the loaded symbol's objects, in script order.
        /// </summary>
        private static ProductInstanceDrawObjectCollection Place(Host host, params string[] lines)
        {
            var symbol = new ProductInstanceDrawObjectCollection();
            symbol.SetDrawing(host.Viewer.LoadDrawing(Product(host, lines)));
            host.View.DrawObjects.Add(symbol);
            return symbol;
        }

        private static void Drag(Host host, Point from, Point to)
        {
            // No mouse move is sent; the tool sees only a left press at one client point and a
            // release at another.
            host.Viewer.ActiveTool.MouseDown(host.Viewer, new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            host.Viewer.ActiveTool.MouseUp(host.Viewer, new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
        }

        /// <summary>
        /// Serves symbol bytes by product GUID alone and ignores the environment GUID. An unknown
        /// product gives null.
        /// </summary>
        private sealed class Provider : IProductProvider
        {
            public readonly Dictionary<Guid, byte[]> Symbols = new Dictionary<Guid, byte[]>();

            public byte[] GetSymbol(Guid productGuid, Guid environmentGuid)
            {
                byte[] symbol;
                return this.Symbols.TryGetValue(productGuid, out symbol) ? symbol : null;
            }
        }
    }
}
