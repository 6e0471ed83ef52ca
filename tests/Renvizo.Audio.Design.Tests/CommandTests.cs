/*
 * Tests that drive the AudioViewer from Host through named commands, direct viewer calls and the
 * CommandManager's Do and Undo. They check geometry, child order, clipboard copies, the active
 * tool and connection hooks. Each test opens its own Host in a using block, so its form is
 * disposed at the end. Most tests compare bounding rectangles or child lists before and after a
 * single Undo, which shows that a command was recorded as one undo step. A private Viewer subclass
 * reaches the protected connect and disconnect methods and records each hook call.
 */
using System.Collections.Generic;
using System.Drawing;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Drawing.Design.Commands;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class CommandTests
    {
        [Fact]
        public void AlignRunsItsAddedMovesOnceAndUndoesInOneStep()
        {
            using (Host host = new Host())
            {
                // The lines start at left 0, 20 and 40, so aligning lefts should bring the second
                // and third to 0, where the first already stands.
                Line first = host.AddLine(0, 0, 10, 0);
                Line second = host.AddLine(20, 10, 30, 10);
                Line third = host.AddLine(40, 20, 50, 20);
                host.View.Selection.DrawObjects = new DrawObject[] { first, second, third };
                Assert.True(host.Viewer.ExecuteCommand("AlignLefts"));
                Assert.Equal(0, second.BoundingRectangle.Left);
                Assert.Equal(0, third.BoundingRectangle.Left);
                // One Undo must restore both 20 and 40, so the two moves are recorded as a single
                // undo step.
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(20, second.BoundingRectangle.Left);
                Assert.Equal(40, third.BoundingRectangle.Left);
            }
        }

        /// <summary>PasteToCurrentLayer does Do inside a transaction that it never runs.</summary>
        [Fact]
        public void PasteToCurrentLayerAddsAtOnceAsOneStep()
        {
            using (Host host = new Host())
            {
                host.View.Selection.Add(host.AddLine(0, 0, 10, 0));
                host.Viewer.Copy();
                // The count is taken after Copy, so the later assertion measures exactly what the
                // paste adds.
                int undoCount = host.Viewer.CommandManager.UndoCount;
                host.Viewer.PasteToCurrentLayer(false);
                // The original line plus one pasted copy.
                Assert.Equal(2, host.View.DrawObjects.Count);
                Assert.Equal(undoCount + 1, host.Viewer.CommandManager.UndoCount);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(1, host.View.DrawObjects.Count);
            }
        }

        [Fact]
        public void ToolToggleSwitchesTheActiveToolAndRaisesOnce()
        {
            using (Host host = new Host())
            {
                int raised = 0;
                // The counter is attached before either execution, so it counts every change
                // caused by both runs.
                host.Viewer.ToolsCommandGroup.ActiveCommandChanged += (sender, e) => raised++;
                Assert.True(host.Viewer.ExecuteCommand("ZoomInTool"));
                // Running the command a second time while the zoom tool is already active must not
                // raise a second change, and ZoomTool must stay active.
                Assert.True(host.Viewer.ExecuteCommand("ZoomInTool"));
                Assert.Equal(1, raised);
                Assert.IsType<ZoomTool>(host.Viewer.ActiveTool);
                Assert.True(host.Viewer.Commands.State("ZoomInTool").Checked);
                Assert.False(host.Viewer.Commands.State("SelectionTool").Checked);
            }
        }

        [Fact]
        public void ClipboardContentsAreNewObjectsInTheCopiedPlaces()
        {
            using (Host host = new Host())
            {
                Line line = host.AddLine(0, 0, 10, 5);
                DrawObjectCollection group = new DrawObjectCollection();
                group.Add(new RectangleDrawObject() { Rectangle = new RectangleF(0, 0, 4, 4) });
                // Translating the group by (50, 60) puts its world bounds away from its children's
                // model bounds, so a correct copy has to carry the group's matrix too.
                group.SetMatrix(new Matrix2d(1, 0, 0, 1, 50, 60));
                host.View.DrawObjects.Add(group);
                host.View.Selection.DrawObjects = new DrawObject[] { line, group };
                host.Viewer.Copy();
                SelectionCollection copies = host.Viewer.ClipboardContents;
                // The copies keep the world bounds of the originals, in selection order.
                Assert.Equal(new[] { line.BoundingRectangle, group.BoundingRectangle }, new[] { copies[0].BoundingRectangle, copies[1].BoundingRectangle });
                // No copy is an original, and a second read of ClipboardContents holds none of the
                // first read's objects, so each read gives fresh copies.
                Assert.DoesNotContain(copies, copy => copy == line || copy == group || host.Viewer.ClipboardContents.Contains(copy));
            }
        }

        [Fact]
        public void PasteArrayAddsCountXByCountYCopiesAtTheOffsets()
        {
            using (Host host = new Host())
            {
                host.View.Selection.Add(host.AddLine(0, 0, 10, 5));
                host.Viewer.Copy();
                // With offsets 100 and 50 and counts 3 and 2, the copies land at x 0, 100 and 200
                // and at y 0 and 50, six in all; the expected order lists both rows for each
                // column.
                host.Viewer.PasteArray(100, 50, 3, 2);
                PointF[] expected = { new PointF(0, 0), new PointF(0, 50), new PointF(100, 0), new PointF(100, 50), new PointF(200, 0), new PointF(200, 50) };
                // Index 0 is the copied line itself, so the pasted copies are the rest, in the
                // order they were added.
                List<DrawObject> pasted = host.View.DrawObjects.Children.GetRange(1, host.View.DrawObjects.Count - 1);
                Assert.Equal(expected, pasted.ConvertAll(drawObject => drawObject.BoundingRectangle.Location));
                // Every copy is placed on the host's current layer.
                Assert.All(pasted, drawObject => Assert.Same(host.Layer, drawObject.Layer));
            }
        }

        [Fact]
        public void ZoomToRectangleFitsItAndKeepsIt()
        {
            using (Host host = new Host())
            {
                RectangleF rectangle = new RectangleF(100, 200, 400, 100);
                Size size = host.Viewer.ClientSize;
                // The fitting zoom is the smaller of the two ratios; a client of 800 by 600, for
                // example, gives min(800 / 400, 600 / 100) = 2.
                float zoom = System.Math.Min(size.Width / 400F, size.Height / 100F);
                // A rectangle passed with the command is stored as LastZoomSettings, and its
                // centre (300, 250) must map to the centre of the client area.
                Assert.True(host.Viewer.ExecuteCommand("ZoomToRectangle", rectangle));
                Assert.Equal(rectangle, host.View.LastZoomSettings);
                Assert.Equal(new PointF(size.Width / 2F, size.Height / 2F), Utils.TransformPoint(host.Viewer.WorldToDevice, new PointF(300, 250)));
                host.Viewer.Zoom = 1;
                // Without an argument the command reuses LastZoomSettings, so after zoom is reset
                // to 1 it returns to the fitting zoom, compared to 4 decimals.
                Assert.True(host.Viewer.ExecuteCommand("ZoomToRectangle"));
                Assert.Equal(zoom, host.Viewer.Zoom, 4);
            }
        }

        [Fact]
        public void MovedTargetsConnectAndDisconnectThroughTheHooks()
        {
            // A bare DrawingView is enough here, because the test calls the connection methods
            // directly and not through commands.
            using (RecordingViewer viewer = new RecordingViewer() { View = new DrawingView() })
            {
                Line target = new Line();
                // The target's connection point is at (10, 0) and the moving line's is at the
                // origin, so translating the moving line by (10, 0) makes the two points meet.
                target.AddConnectionPoint(new PointF(10, 0));
                Line moving = new Line();
                moving.AddConnectionPoint(PointF.Empty);
                viewer.View.DrawObjects.Add(target);
                viewer.View.DrawObjects.Add(moving);
                SelectionCollection moved = new SelectionCollection();
                moved.Add(moving);
                viewer.CommandManager.Do(new TransformSelection(viewer, moved, new Matrix2d(1, 0, 0, 1, 10, 0)));
                viewer.Reconnect(moved);
                // The second call leaves the connection in place without firing either hook, so a
                // connection whose points still meet is neither removed nor added again.
                viewer.Reconnect(moved);
                Assert.Equal(new DrawObject[] { target, moving }, Assert.Single(viewer.Added));
                Assert.Single(viewer.View.Connections);
                Assert.Empty(viewer.Removed);
                // Undo moves the line back to the origin, so the next Reconnect has to remove the
                // connection exactly once.
                viewer.CommandManager.Undo();
                viewer.Reconnect(moved);
                Assert.Equal(new DrawObject[] { target, moving }, Assert.Single(viewer.Removed));
                Assert.Empty(viewer.View.Connections);
            }
        }

        [Fact]
        public void GroupAndUngroupKeepWhereObjectsStand()
        {
            using (Host host = new Host())
            {
                Line first = host.AddLine(0, 0, 10, 0);
                Line second = host.AddLine(0, 20, 10, 20);
                host.View.Selection.DrawObjects = new DrawObject[] { first, second };
                Assert.True(host.Viewer.ExecuteCommand("Group"));
                DrawObjectCollection group = Assert.IsType<DrawObjectCollection>(Assert.Single(host.View.DrawObjects));
                // After Group the selection is the new group, so this moves the whole group by (5,
                // 7).
                host.Viewer.CommandManager.Do(new TransformSelection(host.Viewer, host.View.Selection, new Matrix2d(1, 0, 0, 1, 5, 7)));
                Assert.True(host.Viewer.ExecuteCommand("Ungroup"));
                // Ungroup puts the children back in their former order and bakes the group's move
                // into them: the second line goes from y 20 to 27 and from x 0..10 to 5..15.
                Assert.Equal(new DrawObject[] { first, second }, host.View.DrawObjects.Children);
                Assert.Equal(new RectangleF(5, 27, 10, 0), second.BoundingRectangle);
                Assert.True(host.Viewer.CommandManager.Undo());
                // Undo brings back the same group instance, whose bounds (5, 7, 10, 20) span both
                // moved lines.
                Assert.Same(group, Assert.Single(host.View.DrawObjects));
                Assert.Equal(new RectangleF(5, 7, 10, 20), group.BoundingRectangle);
            }
        }

        [Fact]
        public void MoveToBackUndoesToTheFormerOrder()
        {
            using (Host host = new Host())
            {
                Line first = host.AddLine(0, 0, 10, 0);
                Line second = host.AddLine(0, 10, 10, 10);
                Line third = host.AddLine(0, 20, 10, 20);
                host.View.Selection.DrawObjects = new DrawObject[] { second, third };
                // Index 0 is the back, so the selected pair moves to the front of the list in its
                // own order and the first line ends up last.
                Assert.True(host.Viewer.ExecuteCommand("MoveToBack"));
                Assert.Equal(new DrawObject[] { second, third, first }, host.View.DrawObjects.Children);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(new DrawObject[] { first, second, third }, host.View.DrawObjects.Children);
            }
        }

        /// <summary>
        /// Exposes the protected connect and disconnect methods and records each hook call as a
        /// [source, target] pair.
        /// </summary>
        private sealed class RecordingViewer : Viewer
        {
            public List<DrawObject[]> Added { get; } = new List<DrawObject[]>();

            public List<DrawObject[]> Removed { get; } = new List<DrawObject[]>();

            public void Reconnect(SelectionCollection selection)
            {
                // Disconnecting runs before connecting, so a connection whose points moved apart
                // is dropped first, while one that still meets is left alone by both calls.
                this.DisconnectMovedTargets(selection);
                this.ConnectMovedTargets(selection);
            }

            protected override void OnConnectionAdded(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
            {
                this.Added.Add(new DrawObject[] { sourceDrawObject, targetDrawObject });
            }

            protected override void OnConnectionRemoved(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
            {
                this.Removed.Add(new DrawObject[] { sourceDrawObject, targetDrawObject });
            }
        }
    }
}
