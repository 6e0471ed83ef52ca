/*
 * Tests of geometry and model state. They cover mirroring and rotating about the selection centre,
 * bounding rectangles through nested collection transforms, a Changing veto that stops a paste,
 * and attributes stored in the root collection's ExtraDataCollection. Those attributes are read
 * through AudioViewer, WrappedAudioViewer and a static BridgedPolyLineDrawObject helper.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Renvizo.Drawing;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class ModelTests
    {
        /// <summary>Both build translate-op-translate matrices, which keep the centre only in Prepend order.</summary>
        [Fact]
        public void MirrorAndRotateTurnAboutTheSelectionCentre()
        {
            using (Host host = new Host())
            {
                // The line runs from (10, 0) to (30, 10), so its centre is (20, 5); mirroring
                // about x = 20 swaps the x values, giving (30, 0) and (10, 10).
                Line line = host.AddLine(10, 0, 30, 10);
                host.View.Selection.Add(line);
                Assert.True(host.Viewer.ExecuteCommand("MirrorHorizontally"));
                Assert.Equal(new PointF(30, 0), Utils.TransformPoint(line.ModelToWorld, line.StartPoint));
                Assert.Equal(new PointF(10, 10), Utils.TransformPoint(line.ModelToWorld, line.EndPoint));
                // Rotating 90 degrees about (20, 5) turns the start's offset (10, -5) into (5,
                // 10), which gives (25, 15). The end (10, 10) goes to (15, -5), so the bounds run
                // from x 15 to 25 and from y -5 to 15.
                Assert.True(host.Viewer.ExecuteCommand("Rotate90"));
                Assert.Equal(new PointF(25, 15), Utils.TransformPoint(line.ModelToWorld, line.StartPoint));
                Assert.Equal(new RectangleF(15, -5, 10, 20), line.BoundingRectangle);
            }
        }

        [Fact]
        public void BoundsFollowNestedTransformsAndChildChanges()
        {
            RectangleDrawObject rectangle = new RectangleDrawObject() { Rectangle = new RectangleF(0, 0, 10, 5) };
            DrawObjectCollection inner = new DrawObjectCollection();
            DrawObjectCollection outer = new DrawObjectCollection();
            DrawingView view = new DrawingView();
            inner.Add(rectangle);
            outer.Add(inner);
            view.DrawObjects.Add(outer);
            // The inner scale doubles the 10 by 5 rectangle to 20 by 10, and the outer translation
            // then moves it to (100, 50).
            inner.Transform(new Matrix2d(2, 0, 0, 2, 0, 0), MatrixOrder.Append);
            outer.Transform(new Matrix2d(1, 0, 0, 1, 100, 50), MatrixOrder.Append);
            Assert.Equal(new RectangleF(100, 50, 20, 10), rectangle.BoundingRectangle);
            Assert.Equal(new RectangleF(100, 50, 20, 10), view.DrawObjects.BoundingRectangle);
            // RootDrawObject is the topmost collection added to the view's collection, not that
            // collection itself.
            Assert.Same(outer, rectangle.RootDrawObject);

            // A child's own move, in its model space, reaches the cached bounds of every ancestor.
            rectangle.Transform(new Matrix2d(1, 0, 0, 1, -10, 0), MatrixOrder.Prepend);
            // The -10 in the rectangle's model space is doubled by the inner scale, so the world
            // left moves from 100 to 80.
            Assert.Equal(new RectangleF(80, 50, 20, 10), view.DrawObjects.BoundingRectangle);
        }

        [Fact]
        public void VetoedChangingStopsPasteToCurrentLayer()
        {
            using (Host host = new Host())
            {
                host.View.Selection.Add(host.AddLine(0, 0, 10, 0));
                host.Viewer.Copy();
                int changed = 0;
                // The handler vetoes every change.
                host.View.OnChanging += (sender, e) => e.ContinueChanging = false;
                host.View.OnChanged += (sender, e) => changed++;
                host.Viewer.PasteToCurrentLayer(false);
                // Nothing is pasted, no Changed event is raised, and Changing reports the veto as
                // false.
                Assert.Equal(1, host.View.DrawObjects.Count);
                Assert.Equal(0, changed);
                Assert.False(host.Viewer.CommandManager.Changing(host.View.Selection));
            }
        }

        [Fact]
        public void RootAttributesGiveTheirDefaultAndAddItOnlyWhenAsked()
        {
            using (Host host = new Host())
            {
                DrawObjectCollection root = host.View.DrawObjects;
                // With the add flag false, the default 7 comes back but no attribute is written.
                Assert.Equal(7, host.Viewer.GetRootDrawObjectAttribute("_x", 7, false));
                Assert.False(root.ExtraDataCollection.Contains("_x"));

                // The symbol text mode getter writes its default; the setter then overwrites it.
                Assert.Equal(SymbolTextHeightMode.Classic, host.Viewer.NewSymbolTextHeightMode);
                Assert.Equal("Classic", root.ExtraDataCollection["_NewSymbolTextHeightMode"].Value);
                host.Viewer.NewSymbolTextHeightMode = SymbolTextHeightMode.Enhanced;
                Assert.True(host.Viewer.IsNewSymbolTextModeEnhanced);
                // The setter overwrites the existing attribute and adds no second one.
                Assert.Single(root.ExtraDataCollection, attribute => attribute.Name == "_NewSymbolTextHeightMode");

                WrappedAudioViewer wrapped = new WrappedAudioViewer(host.Viewer);
                // The wrapper's defaults are 25 and GapOver, and reading them adds no attribute:
                // the only one stored is the text mode attribute.
                Assert.Equal(25F, wrapped.CableBridgeDiameter);
                Assert.Equal(BridgedPolyLineDrawObject.BridgeStyle.GapOver, wrapped.BridgeStyle);
                Assert.Equal(1, root.ExtraDataCollection.Count);
                wrapped.BridgeDirection = BridgedPolyLineDrawObject.BridgeDirection.Vertical;
                // The setter writes to the root, where the static reader finds it.
                Assert.Equal(BridgedPolyLineDrawObject.BridgeDirection.Vertical, BridgedPolyLineDrawObject.GetCableBridgeDirectionFromRoot(root));
            }
        }
    }
}
