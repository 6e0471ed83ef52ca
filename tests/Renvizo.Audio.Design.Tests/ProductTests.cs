/*
 * Tests of product symbols. They load SDPS01 symbol bytes from an IProductProvider into a
 * DrawingView, with LoadDrawing2 taking over when the bytes are not a symbol. They also delete a
 * product symbol together with its instance and undo it, snap dragged symbols to module target
 * lines, and place a dropped product. The private Provider returns the same bytes for any product,
 * and ToolTests.Drag performs the mouse drags.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Renvizo.Drawing;
using Renvizo.Project;
using Renvizo.Sdps01;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class ProductTests
    {
        private static readonly Product Amplifier = new Product(Guid.NewGuid(), "Amplifier", "A1", "Renvizo");

        /// <summary>
        /// A rectangle on "Front View" followed by a point, then, on "Labels", text at (10, 10)
        /// with height 7 reading "Amp One".
        /// </summary>
        private static readonly byte[] AmplifierSymbol = Host.Symbol("layer Front View", "rect 0 0 100 50", "point 0 25", "layer Labels", "text 10 10 7 Amp One");

        [Fact]
        public void LoadDrawingImportsShapesOnTheirLayersWithPointsAndTextHeightsPerMode()
        {
            using (Host host = new Host())
            {
                host.Viewer.ProductProvider = new Provider(AmplifierSymbol);
                DrawingView symbol = host.Viewer.LoadDrawing(Amplifier);
                Assert.Equal(2, symbol.DrawObjects.Count);
                RectangleDrawObject rectangle = (RectangleDrawObject)symbol.DrawObjects.Children[0];
                TextDrawObject text = (TextDrawObject)symbol.DrawObjects.Children[1];
                Assert.Equal(new RectangleF(0, 0, 100, 50), rectangle.Rectangle);
                // "Front View" maps to the host's existing layer, and "Labels" ends up in the host
                // view's layers.
                Assert.Same(host.Layer, rectangle.Layer);
                Assert.Same(host.View.Layers["Labels"], text.Layer);
                // The point belongs to the rectangle before it in the symbol.
                Assert.Equal(new PointF(0, 25), Assert.Single(rectangle.ConnectionPoints).Position);
                Assert.Equal("Amp One", text.Text);
                // In the default mode the height 7 loads as 10. With Unchanged it stays 7, and
                // Enhanced then gives 4.9, which is 7 times 0.7.
                Assert.Equal(10, text.Height, 3);
                host.Viewer.TextRenderingMode = TextSizeConversionMode.Unchanged;
                Assert.Equal(7, TextHeight(host), 3);
                host.Viewer.NewSymbolTextHeightMode = SymbolTextHeightMode.Enhanced;
                Assert.Equal(4.9, TextHeight(host), 3);
            }
        }

        [Fact]
        public void BytesThatAreNotASymbolThrowSoLoadDrawing2GetsItsTurn()
        {
            byte[] notASymbol = Encoding.UTF8.GetBytes("\x1f\x8b\b gzip, not text");
            // Each case must throw FormatException: non-text bytes, no bytes, the keyword
            // "circle", a coordinate "x", a point before any shape, and text with no string.
            foreach (byte[] bytes in new byte[][] { notASymbol, new byte[0], Host.Symbol("circle 0 0 5"), Host.Symbol("line 0 0 x 1"), Host.Symbol("point 1 1"), Host.Symbol("text 0 0 7") })
            {
                Assert.Throws<FormatException>(() => new Import(TextSizeConversionMode.Unchanged).LoadFromStream(new DrawingView(), new MemoryStream(bytes)));
            }
            using (Host host = new Host())
            {
                host.Viewer.ProductProvider = new Provider(notASymbol);
                // With no LoadDrawing2 set, the FormatException reaches the caller.
                Assert.Throws<FormatException>(() => host.Viewer.LoadDrawing(Amplifier));
                byte[] given = null;
                // LoadDrawing2 receives the same buffer and fills the drawing; returning true
                // makes its result the loaded drawing.
                host.Viewer.LoadDrawing2 = (buffer, drawing) =>
                {
                    given = buffer;
                    drawing.DrawObjects.Add(new Line());
                    return true;
                };
                Assert.Equal(1, host.Viewer.LoadDrawing(Amplifier).DrawObjects.Count);
                Assert.Same(notASymbol, given);
            }
        }

        [Fact]
        public void DeletingAProductSymbolRemovesItsInstanceAndUndoRestoresItSilently()
        {
            using (Host host = new Host())
            {
                ProductInstance first = new ProductInstance(Amplifier, "First");
                ProductInstance second = new ProductInstance(Amplifier, "Second");
                ProductInstanceCollection instances = new ProductInstanceCollection();
                instances.Add(first);
                instances.Add(second);
                int added = 0;
                int removed = 0;
                instances.ProductInstanceAdded += (sender, e) => added++;
                instances.ProductInstanceRemoved += (sender, e) => removed++;
                ProductInstanceDrawObjectCollection symbol = AddSymbol(host, first);
                // A drag from (20, 10) to the same point is a click on the symbol's 40 by 20
                // rectangle, which selects it.
                ToolTests.Drag(host.Viewer, new PointF(20, 10), new PointF(20, 10));
                // Given the instances, Delete also removes the deleted symbol's instance and
                // raises ProductInstanceRemoved once.
                Assert.True(host.Viewer.ExecuteCommand("Delete", instances));
                Assert.Equal(new ProductInstance[] { second }, instances);
                Assert.Empty(host.View.DrawObjects.Children);
                Assert.Equal(1, removed);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(new ProductInstance[] { first, second }, instances);
                Assert.Same(symbol, Assert.Single(host.View.DrawObjects.Children));
                // Undo puts the instance back in its former place without raising
                // ProductInstanceAdded.
                Assert.Equal(0, added);
            }
        }

        [Fact]
        public void ProductSymbolDraggedNearAVerticalModuleTargetSnapsToItsMidpoint()
        {
            using (Host host = new Host())
            {
                Layer targets = host.View.Layers.Add("Module Targets");
                // The target is vertical at x = 200 from y 0 to 100, so its midpoint is (200, 50);
                // the next line is horizontal.
                host.View.DrawObjects.Add(new Line() { StartPoint = new PointF(200, 0), EndPoint = new PointF(200, 100), Layer = targets });
                host.View.DrawObjects.Add(new Line() { StartPoint = new PointF(300, 0), EndPoint = new PointF(400, 0), Layer = targets });
                ProductInstanceDrawObjectCollection symbol = AddSymbol(host, new ProductInstance(Amplifier, "Amp"));
                ToolTests.Drag(host.Viewer, new PointF(20, 10), new PointF(207, 55));
                // The symbol's centre (20, 10) is dropped at (207, 55) and snaps to the midpoint
                // (200, 50), giving bounds (180, 40).
                Assert.Equal(new RectangleF(180, 40, 40, 20), symbol.BoundingRectangle);
                ToolTests.Drag(host.Viewer, new PointF(200, 50), new PointF(352, 3));
                // Moving by (152, -47) puts the centre at (352, 3) with no snap to the horizontal
                // line, so the bounds start at (332, -7).
                Assert.Equal(new RectangleF(332, -7, 40, 20), symbol.BoundingRectangle);
            }
        }

        [Fact]
        public void DroppedProductIsPlacedCentredOnTheDropPoint()
        {
            using (Host host = new Host())
            {
                host.Viewer.ProductProvider = new Provider(Host.Symbol("layer Front View", "rect 0 0 100 50"));
                host.Viewer.DragDropHandlers.Add(new ProductDragDropHandler(host.Viewer, host.Viewer.ProductProvider));
                host.Viewer.ProductInstances = new ProductInstanceCollection();
                // DragEventArgs takes screen coordinates, so the client point (400, 300) is
                // converted first.
                Point screen = host.Viewer.PointToScreen(new Point(400, 300));
                DragEventArgs e = new DragEventArgs(new DataObject(Amplifier), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy);
                // OnDragDrop is protected, so it is invoked by reflection.
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Viewer, new object[] { e });
                ProductInstanceDrawObjectCollection symbol = (ProductInstanceDrawObjectCollection)Assert.Single(host.View.DrawObjects.Children);
                Assert.Same(Amplifier, symbol.ProductInstance.Product);
                // The 100 by 50 symbol is centred on (400, 300), which puts its corner at (350,
                // 275).
                Assert.Equal(new RectangleF(350, 275, 100, 50), symbol.BoundingRectangle);
                Assert.Same(symbol.ProductInstance, Assert.Single(host.Viewer.ProductInstances));
                // One Undo removes both the symbol and its instance.
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Empty(host.Viewer.ProductInstances);
                Assert.Empty(host.View.DrawObjects);
            }
        }

        private static float TextHeight(Host host)
        {
            // Index 1 is the text, after the rectangle.
            return ((TextDrawObject)host.Viewer.LoadDrawing(Amplifier).DrawObjects.Children[1]).Height;
        }

        private static ProductInstanceDrawObjectCollection AddSymbol(Host host, ProductInstance productInstance)
        {
            // A 40 by 20 rectangle, so the symbol's centre is (20, 10).
            ProductInstanceDrawObjectCollection symbol = new ProductInstanceDrawObjectCollection() { ProductInstance = productInstance };
            symbol.Add(new RectangleDrawObject() { Rectangle = new RectangleF(0, 0, 40, 20), Layer = host.Layer });
            host.View.DrawObjects.Add(symbol);
            return symbol;
        }

        /// <summary>
        /// Returns the bytes it was given for any product and environment GUID.
        /// </summary>
        private sealed class Provider : IProductProvider
        {
            private readonly byte[] symbol;

            public Provider(byte[] symbol)
            {
                this.symbol = symbol;
            }

            public byte[] GetSymbol(Guid productGuid, Guid environmentGuid)
            {
                return this.symbol;
            }
        }
    }
}
