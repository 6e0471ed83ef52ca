/*
 * Exercises the viewer's tools with synthetic mouse input. Drag turns world points into device
 * pixels through the viewer's WorldToDevice transform and calls Control's protected mouse handlers
 * by reflection, in down, move, up order. Tools and snap modes are switched by command name
 * through ExecuteCommand. Each test then checks the objects added, the selection, snapped end
 * points or undo.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class ToolTests
    {
        [Fact]
        public void LineAndRectangleToolsAddOneUndoableObjectOnTheCurrentLayer()
        {
            using (Host host = new Host())
            {
                // New objects must land on this current layer rather than the host's default one.
                host.View.CurrentLayer = host.View.Layers.Add("Notes");
                foreach (Type type in new Type[] { typeof(Line), typeof(RectangleDrawObject) })
                {
                    Assert.True(host.Viewer.ExecuteCommand(type == typeof(Line) ? "LineTool" : "RectangleTool"));
                    Drag(host.Viewer, new PointF(100, 100), new PointF(200, 150));
                    DrawObject added = Assert.Single(host.View.DrawObjects.Children);
                    Assert.IsType(type, added);
                    Assert.Same(host.View.CurrentLayer, added.Layer);
                    // Dragging from (100,100) to (200,150) gives x 100, y 100, width 100 and
                    // height 50. One Undo then leaves the view empty for the next tool.
                    Assert.Equal(new RectangleF(100, 100, 100, 50), added.BoundingRectangle);
                    Assert.True(host.Viewer.CommandManager.Undo());
                    Assert.Empty(host.View.DrawObjects.Children);
                }
            }
        }

        [Fact]
        public void SelectionToolSelectsMovesAndRaisesDoubleAndRightClick()
        {
            using (Host host = new Host())
            {
                Line line = host.AddLine(100, 100, 200, 100);
                int configured = 0;
                int rightClicked = 0;
                host.Viewer.OnConfigure += (sender, e) => configured++;
                host.Viewer.RightClick += (sender, e) => rightClicked++;
                // Dragging from a point on the line selects it and moves it by (20,30), so the
                // start goes from (100,100) to (120,130).
                Drag(host.Viewer, new PointF(150, 100), new PointF(170, 130));
                Assert.Same(line, Assert.Single(host.View.Selection));
                Assert.Equal(new PointF(120, 130), Utils.TransformPoint(line.ModelToWorld, line.StartPoint));
                // A left double-click raises OnConfigure once, and a right button press raises
                // RightClick once.
                Mouse(host.Viewer, "OnMouseDoubleClick", MouseButtons.Left, new PointF(170, 130));
                Mouse(host.Viewer, "OnMouseDown", MouseButtons.Right, new PointF(170, 130));
                Assert.Equal(1, configured);
                Assert.Equal(1, rightClicked);
                // A click on empty space clears the selection without adding a command, so the
                // next Undo reverts the move.
                Drag(host.Viewer, new PointF(400, 400), new PointF(400, 400));
                Assert.Empty(host.View.Selection);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(new PointF(100, 100), Utils.TransformPoint(line.ModelToWorld, line.StartPoint));
            }
        }

        [Fact]
        public void GridAndOrthogonalSnapsShapeALineToolDrag()
        {
            using (Host host = new Host())
            {
                host.View.Grid.NumberOfSnaps = new PointF(2, 2);
                host.Viewer.ExecuteCommand("LineTool");
                host.Viewer.ExecuteCommand("SnapToGrid");
                // With grid snapping on, (113,88) becomes (125,100) and (188,140) becomes
                // (200,150).
                Line line = DrawLine(host, new PointF(113, 88), new PointF(188, 140));
                Assert.Equal(new PointF(125, 100), line.StartPoint);
                Assert.Equal(new PointF(200, 150), line.EndPoint);
                // The second SnapToGrid turns grid snapping off, leaving orthogonal snapping
                // alone.
                host.Viewer.ExecuteCommand("SnapToGrid");
                host.Viewer.ExecuteCommand("SnapToOrthogonal");
                // From (103,98), the end (203,130) has a larger x change (100 against 32), so the
                // line stays horizontal and keeps y 98. The end (113,198) has a larger y change
                // (100 against 10), so it keeps x 103.
                Assert.Equal(new PointF(203, 98), DrawLine(host, new PointF(103, 98), new PointF(203, 130)).EndPoint);
                Assert.Equal(new PointF(103, 198), DrawLine(host, new PointF(103, 98), new PointF(113, 198)).EndPoint);
            }
        }

        /// <summary>At zoom 2 the ten pixels are five world units.</summary>
        [Fact]
        public void LineEndSnapsToAGuideLineMidpointWithinTenPixels()
        {
            using (Host host = new Host())
            {
                host.Viewer.Zoom = 2;
                // The guide runs from (300,100) to (300,300), so its midpoint is (300,200).
                host.View.DrawObjects.Add(new Line() { StartPoint = new PointF(300, 100), EndPoint = new PointF(300, 300), Layer = host.View.Layers.Add("Guide Lines") });
                host.Viewer.ExecuteCommand("LineTool");
                // Without guideline snapping the end stays where it was released.
                Assert.Equal(new PointF(304, 197), DrawLine(host, new PointF(100, 100), new PointF(304, 197)).EndPoint);
                host.Viewer.ExecuteCommand("SnapToGuidelines");
                // (304,197) lies 4 and 3 units from the midpoint, a distance of 5 world units,
                // which is 10 pixels at zoom 2. It snaps, so the limit is inclusive. At (306,200)
                // the distance is 6 units, or 12 pixels, and the end stays put.
                Assert.Equal(new PointF(300, 200), DrawLine(host, new PointF(100, 100), new PointF(304, 197)).EndPoint);
                Assert.Equal(new PointF(306, 200), DrawLine(host, new PointF(100, 100), new PointF(306, 200)).EndPoint);
            }
        }

        /// <summary>Presses the left button at one world point, moves to another and releases it there.</summary>
        internal static void Drag(Viewer viewer, PointF from, PointF to)
        {
            Mouse(viewer, "OnMouseDown", MouseButtons.Left, from);
            Mouse(viewer, "OnMouseMove", MouseButtons.Left, to);
            Mouse(viewer, "OnMouseUp", MouseButtons.Left, to);
        }

        private static void Mouse(Viewer viewer, string method, MouseButtons button, PointF world)
        {
            // Rounds the device point to whole pixels; the event carries one click and no wheel
            // delta.
            Point device = Point.Round(Utils.TransformPoint(viewer.WorldToDevice, world));
            MouseEventArgs e = new MouseEventArgs(button, 1, device.X, device.Y, 0);
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewer, new object[] { e });
        }

        private static Line DrawLine(Host host, PointF from, PointF to)
        {
            Drag(host.Viewer, from, to);
            // Takes the last child of the view, so the drag must have appended a Line; any other
            // type throws on the cast.
            return (Line)host.View.DrawObjects.Children[host.View.DrawObjects.Count - 1];
        }
    }
}
