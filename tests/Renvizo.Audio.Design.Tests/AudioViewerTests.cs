/*
 * Drives the audio viewer's named commands through ExecuteCommand and checks their enabled and
 * checked states through UpdateCommand, always on a disposable Host fixture. The tests cover
 * tools, zoom, deletion, clipboard, faces and layers, snapping, selection, rotating, aligning,
 * distributing, z-order, mirroring, units, titles, grouping, attributes and property-grid editing.
 * Most tests also call CommandManager.Undo, to show that each command is one undo step that
 * restores the earlier state exactly. Rect and Select are shared helpers; Select keeps the given
 * order, which matters to commands that look at the first selected object or report the selection
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Renvizo.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Project;
using Xunit;
using Bridged = Renvizo.Drawing.BridgedPolyLineDrawObject;

namespace Renvizo.Audio.Design.Tests
{
    public class AudioViewerTests
    {
        [Fact]
        public void ToolsAreSelectedThroughTheirToggles()
        {
            using (Host host = new Host())
            {
                // The selection tool is active from the start. Executing a tool's command makes
                // that tool active and shows its command as checked.
                Assert.Same(host.Viewer.Tools["SelectionTool"], host.Viewer.ActiveTool);
                Assert.True(host.Viewer.ExecuteCommand("RectangleTool"));
                Assert.Same(host.Viewer.Tools["RectangleTool"], host.Viewer.ActiveTool);
                Assert.True(host.Viewer.UpdateCommand("RectangleTool").Checked);

                // Orthogonal snap disables the shape tools and swaps an active one for selection.
                host.Viewer.ExecuteCommand("SnapToOrthogonal");
                // While orthogonal snap is on, the rectangle tool's command stays disabled.
                Assert.False(host.Viewer.UpdateCommand("RectangleTool").Enabled);
                Assert.Same(host.Viewer.Tools["SelectionTool"], host.Viewer.ActiveTool);
            }
        }

        [Fact]
        public void ZoomsToARectangleToTheLastOneAndToTheDocument()
        {
            using (Host host = new Host())
            {
                host.Viewer.ExecuteCommand("ZoomToRectangle", new RectangleF(0, 0, 400, 300));
                // A 400 by 300 rectangle gives a zoom of 2 in the fixture's viewer.
                Assert.Equal(2, host.Viewer.Zoom);
                host.Viewer.Zoom = 1;
                // With no argument, the command zooms to the last rectangle again, so the zoom
                // returns to 2 after being reset by hand.
                host.Viewer.ExecuteCommand("ZoomToRectangle");
                Assert.Equal(2, host.Viewer.Zoom);

                // A side view on a hidden layer, nested in a group, does not count.
                DrawObjectCollection rack = new DrawObjectCollection();
                rack.Add(new RectangleDrawObject() { Rectangle = new RectangleF(0, 0, 1000, 1000), Layer = host.Layer });
                rack.Add(new RectangleDrawObject() { Rectangle = new RectangleF(-4000, 0, 9000, 9000), Layer = host.View.Layers.Add(new Layer("Side View") { Displayed = false }) });
                host.View.DrawObjects.Add(rack);
                host.Viewer.ExecuteCommand("ZoomToDocument");
                // Only the visible 1000 by 1000 rectangle counts, widened by 50 on each side. The
                // hidden side view that reaches to x -4000 is ignored.
                Assert.Equal(new RectangleF(-50, -50, 1100, 1100), host.View.LastZoomSettings);
            }
        }

        [Fact]
        public void DeleteNeedsFocusAndHonoursTheDeletingVeto()
        {
            using (Host host = new Host())
            {
                TextBox other = new TextBox();
                host.Form.Controls.Add(other);
                other.Focus();
                Line a = host.AddLine(0, 0, 1, 1), b = host.AddLine(0, 0, 1, 1), c = host.AddLine(0, 0, 1, 1);
                Select(host, c, a);
                // With the focus on another control, Delete does nothing and returns false.
                Assert.False(host.Viewer.ExecuteCommand("Delete"));

                Assert.True(host.Viewer.Focus());
                bool veto = true;
                List<DrawObject> deleted = new List<DrawObject>();
                // Setting ContinueChanging to false vetoes the removal.
                host.Viewer.Deleting += (sender, e) => e.ContinueChanging = !veto;
                host.Viewer.Deleted += (sender, e) => deleted.AddRange(e.Selection);
                Assert.True(host.Viewer.ExecuteCommand("Delete"));
                // Even when vetoed, the command reports success, clears the selection and still
                // raises Deleted with c and a in selection order.
                Assert.Equal(3, host.View.DrawObjects.Count);
                Assert.Empty(host.View.Selection);
                Assert.Equal(new DrawObject[] { c, a }, deleted);

                veto = false;
                Select(host, c, a);
                host.Viewer.ExecuteCommand("Delete");
                Assert.Same(b, Assert.Single(host.View.DrawObjects));
                // Deleted fires once for each execution, so the list now holds both rounds.
                Assert.Equal(new DrawObject[] { c, a, c, a }, deleted);
                host.Viewer.CommandManager.Undo();
                // Undo restores drawing order, not the order the objects were selected in.
                Assert.Equal(new DrawObject[] { a, b, c }, host.View.DrawObjects);
            }
        }

        [Fact]
        public void CopyTagsTheFaceAndCutAndPasteGoThroughTheClipboard()
        {
            using (Host host = new Host())
            {
                host.View.Selection.Add(Rect(host, 0, 0, 100, 10));
                // Pairs of face command and the clipboard tag that copying should carry; copying
                // in the side view leaves the tag null.
                string[] faces = { "ViewFront", "Front", "ViewRear", "Rear", "ViewSide", null };
                for (int i = 0; i < faces.Length; i += 2)
                {
                    host.Viewer.ExecuteCommand(faces[i]);
                    host.Viewer.ExecuteCommand("EditCopy");
                    Assert.Equal(faces[i + 1], Clipboard.GetData(AudioViewer.SourceEnvironmentClipboardFormat));
                }
                host.Viewer.ExecuteCommand("ViewFront");
                host.Viewer.Focus();
                // Cut needs focus just as Delete does.
                host.Viewer.ExecuteCommand("EditCut");
                Assert.Empty(host.View.DrawObjects);
                Assert.True(host.Viewer.UpdateCommand("EditPaste").Enabled);
                host.Viewer.ExecuteCommand("EditPaste");
                // The pasted rectangle lands at (50, 50) rather than at the (0, 0) it was cut
                // from.
                Assert.Equal(new RectangleF(50, 50, 100, 10), Assert.Single(host.View.Selection).BoundingRectangle);
            }
        }

        [Fact]
        public void PasteToCurrentLayerMirrorsRearToFrontAndDropsHiddenLayers()
        {
            using (Host host = new Host())
            {
                // Fixes the visible area so that the paste position can be predicted.
                host.Viewer.ZoomToRectangle(new RectangleF(-1000, -500, 2000, 1000));
                RectangleDrawObject rear = Rect(host, 100, 0, 100, 10);
                rear.Layer = host.View.Layers.Add("Rear View");
                RectangleDrawObject unseen = Rect(host, 0, 0, 10, 10);
                unseen.Layer = host.View.Layers.Add(new Layer("Hidden") { Displayed = false });
                Select(host, rear, unseen);
                host.Viewer.ExecuteCommand("ViewRear");
                host.Viewer.ExecuteCommand("EditCopy");
                host.Viewer.ExecuteCommand("ViewFront");

                // Passing true mirrors content that was copied in the rear view. The object from
                // the hidden layer is dropped, so one object is pasted, and it goes onto the
                // host's current layer.
                host.Viewer.PasteToCurrentLayer(true);
                DrawObject pasted = Assert.Single(host.View.Selection);
                Assert.Same(host.Layer, pasted.Layer);
                // Ten grid steps (500) to the right, then mirrored about x = 0.
                Assert.Equal(new RectangleF(-700, 0, 100, 10), pasted.BoundingRectangle);
            }
        }

        [Fact]
        public void SnapTogglesAndCommandStates()
        {
            using (Host host = new Host())
            {
                PointF point = new PointF(27, 33);
                DrawObject connector = null;
                // With every snap off, the point comes back unchanged.
                Assert.Equal(point, host.Viewer.SnapPoint(null, 0, point, point, ref connector));
                host.Viewer.ExecuteCommand("SnapToGrid");
                Assert.True(host.Viewer.UpdateCommand("SnapToGrid").Checked);
                // On the 50-unit grid, 27 and 33 both round to 50.
                Assert.Equal(new PointF(50, 50), host.Viewer.SnapPoint(null, 0, point, point, ref connector));
                host.Viewer.ExecuteCommand("SnapToGrid");
                Assert.False(host.Viewer.UpdateCommand("SnapToGrid").Checked);
                // Each snap command checks itself on its first execution and unchecks on its
                // second, leaving it off again.
                foreach (string name in new[] { "SnapToPath", "SnapToGuidelines", "SnapToOrthogonal" })
                {
                    host.Viewer.ExecuteCommand(name);
                    Assert.True(host.Viewer.UpdateCommand(name).Checked);
                    host.Viewer.ExecuteCommand(name);
                }

                // Module-target snapping is on from the start: to the middle of a vertical target line.
                host.AddLine(300, 0, 300, 100).Layer = host.View.Layers.Add("Module Targets");
                // The result follows the second point, (305, 45), not (27, 33).
                Assert.Equal(new PointF(300, 50), host.Viewer.SnapPoint(null, 0, point, new PointF(305, 45), ref connector));

                string[] names = { "Delete", "Rotate90", "AlignLefts", "DistributeVertically", "Group" };
                // One entry per selection size from 0 to 3. Rotate90 needs exactly one object,
                // aligning and grouping need two or more, and distributing needs three or more.
                string[] enabled = { "", "Delete Rotate90 ", "Delete AlignLefts Group ", "Delete AlignLefts DistributeVertically Group " };
                for (int count = 0; count < enabled.Length; count++)
                {
                    string actual = string.Empty;
                    foreach (string name in names)
                    {
                        actual += host.Viewer.UpdateCommand(name).Enabled ? name + " " : string.Empty;
                    }
                    Assert.Equal(enabled[count], actual);
                    // Adds a line after each check, so the next pass sees one more selected
                    // object.
                    host.View.Selection.Add(host.AddLine(count, 0, 10, 10));
                }
            }
        }

        [Fact]
        public void FourViewsWithUndoMetalworkAndClearances()
        {
            using (Host host = new Host())
            {
                Layer clearances = host.View.Layers.Add("Front View Clearances");
                Layer metalwork = host.View.Layers.Add("Metalwork");
                foreach (string face in new[] { "Rear", "Side", "Plan" })
                {
                    Layer layer = host.View.Layers.Add(face + " View");
                    host.Viewer.ExecuteCommand("View" + face);
                    // Switching face shows that face's layer and hides the host's front layer.
                    Assert.True(layer.Displayed && host.Viewer.UpdateCommand("View" + face).Checked);
                    Assert.False(host.Layer.Displayed);
                    // Each switch is one undo step that shows the front layer again and hides the
                    // face.
                    Assert.True(host.Viewer.CommandManager.Undo());
                    Assert.True(host.Layer.Displayed && !layer.Displayed);
                }
                host.Viewer.ExecuteCommand("ViewFront");
                // All the switches were undone, and choosing the front face again while it is
                // shown leaves nothing to undo.
                Assert.False(host.Viewer.CommandManager.Undo());

                host.Viewer.ExecuteCommand("ViewMetalwork");
                Assert.True(metalwork.Displayed && host.Viewer.UpdateCommand("ViewMetalwork").Checked);
                // ViewMetalwork is a toggle; the second execution hides the layer again.
                host.Viewer.ExecuteCommand("ViewMetalwork");
                Assert.False(metalwork.Displayed);
                Assert.False(clearances.Displayed);
                host.Viewer.ExecuteCommand("ViewClearances");
                // The clearances layer stays hidden until ViewClearances shows the one for the
                // front face.
                Assert.True(clearances.Displayed && host.Viewer.UpdateCommand("ViewClearances").Checked);
            }
        }

        [Fact]
        public void SelectAllSkipsHiddenAndLockedLayers()
        {
            using (Host host = new Host())
            {
                Line shown = host.AddLine(0, 0, 1, 1);
                host.AddLine(0, 0, 1, 1).Layer = host.View.Layers.Add(new Layer("Hidden") { Displayed = false });
                host.AddLine(0, 0, 1, 1).Layer = host.View.Layers.Add(new Layer("Locked") { Locked = true });
                Line free = host.AddLine(0, 0, 1, 1);
                free.Layer = null;
                Line last = host.AddLine(0, 0, 1, 1);
                host.Viewer.ExecuteCommand("SelectAll");
                // An object with no layer is selectable, and the selection follows drawing order.
                Assert.Equal(new DrawObject[] { shown, free, last }, host.View.Selection);
            }
        }

        [Fact]
        public void PropertiesAndADoubleClickRaiseOnConfigure()
        {
            using (Host host = new Host())
            {
                var raised = new List<ConfigureEventArgs>();
                host.Viewer.OnConfigure += (sender, e) => raised.Add(e);
                Line line = host.AddLine(0, 0, 100, 0);
                host.View.Selection.Add(line);
                Assert.True(host.Viewer.ExecuteCommand("Properties"));
                // Double-clicking at (50, 0) hits the middle of the selected line, so the
                // selection tool raises the same event as the Properties command.
                host.Viewer.ActiveTool.MouseDoubleClick(host.Viewer, new MouseEventArgs(MouseButtons.Left, 2, 50, 0, 0));
                Assert.Equal(2, raised.Count);
                Assert.Same(host.View, raised[1].View);
                Assert.Same(line, Assert.Single(raised[1].Selection));
            }
        }

        [Fact]
        public void Rotate90TurnsASingleSelectionAboutItsCentre()
        {
            using (Host host = new Host())
            {
                RectangleDrawObject rectangle = Rect(host, 0, 0, 100, 20);
                Select(host, rectangle, host.AddLine(0, 0, 1, 1));
                host.Viewer.ExecuteCommand("Rotate90");
                // With two objects selected, Rotate90 leaves the rectangle alone.
                Assert.Equal(new RectangleF(0, 0, 100, 20), rectangle.BoundingRectangle);
                host.View.Selection.Remove(host.View.Selection[1]);
                host.Viewer.ExecuteCommand("Rotate90");
                // Turning 100 by 20 about its centre (50, 10) gives 20 by 100 at (50 - 10, 10 -
                // 50) = (40, -40).
                Assert.Equal(new RectangleF(40, -40, 20, 100), rectangle.BoundingRectangle);
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new RectangleF(0, 0, 100, 20), rectangle.BoundingRectangle);
            }
        }

        [Fact]
        public void AlignsToTheFirstSelectedAndToTheGridInOneUndo()
        {
            using (Host host = new Host())
            {
                host.View.Grid.Increment = new PointF(10, 10);
                RectangleDrawObject first = Rect(host, 100, 0, 50, 10), second = Rect(host, 7, 43, 20, 20), third = Rect(host, -27, 80, 10, 10);
                Select(host, first, second, third);
                host.Viewer.ExecuteCommand("AlignCenters");
                // The first object's centre x is 125, so the 20-wide rectangle starts at 115 and
                // the 10-wide one at 120.
                Assert.Equal(new[] { 115F, 120F }, new[] { second.BoundingRectangle.Left, third.BoundingRectangle.Left });
                host.Viewer.ExecuteCommand("AlignBottoms");
                // The first object's bottom is 10, so the 20-high rectangle's top goes to -10 and
                // the 10-high one's to 0.
                Assert.Equal(new[] { -10F, 0F }, new[] { second.BoundingRectangle.Top, third.BoundingRectangle.Top });
                host.Viewer.CommandManager.Undo();
                // Each align command is one undo step, so two undos are needed.
                host.Viewer.CommandManager.Undo();

                // Left edges move down onto the grid, negative ones toward zero.
                host.Viewer.ExecuteCommand("AlignGridLefts");
                // On the 10-unit grid, 7 becomes 0 and -27 becomes -20. The first rectangle is
                // already on the grid at 100.
                Assert.Equal(new[] { 0F, -20F }, new[] { second.BoundingRectangle.Left, third.BoundingRectangle.Left });
                host.Viewer.CommandManager.Undo();
                // A single undo restores both rectangles moved by the grid alignment.
                Assert.Equal(new RectangleF(7, 43, 20, 20), second.BoundingRectangle);
                Assert.Equal(-27, third.BoundingRectangle.Left);
            }
        }

        [Fact]
        public void DistributeSpacesTheInnerCentresEvenly()
        {
            using (Host host = new Host())
            {
                // Centres: a (90, 90), b (0, 0), c (10, 20), d (20, 10).
                RectangleDrawObject a = Rect(host, 80, 80, 20, 20), b = Rect(host, -10, -10, 20, 20), c = Rect(host, 0, 10, 20, 20), d = Rect(host, 10, 0, 20, 20);
                Select(host, a, b, c, d);
                host.Viewer.ExecuteCommand("DistributeHorizontally");
                // Sorted by centre x the order is b (0), c (10), d (20), a (90). The ends stay
                // put, and the inner centres go to 30 and 60, which gives lefts of 20 and 50.
                Assert.Equal(new[] { 20F, 50F }, new[] { c.BoundingRectangle.Left, d.BoundingRectangle.Left });
                host.Viewer.CommandManager.Undo();
                host.Viewer.ExecuteCommand("DistributeVertically");
                // Sorted by centre y the order is b (0), d (10), c (20), a (90), so d's centre
                // goes to 30 (top 20) and c's to 60 (top 50).
                Assert.Equal(new[] { 50F, 20F }, new[] { c.BoundingRectangle.Top, d.BoundingRectangle.Top });
            }
        }

        [Fact]
        public void ZOrderCommandsMoveTheSelection()
        {
            using (Host host = new Host())
            {
                Line a = host.AddLine(0, 0, 1, 1), b = host.AddLine(0, 0, 1, 1), c = host.AddLine(0, 0, 1, 1), d = host.AddLine(0, 0, 1, 1);
                host.View.Selection.Add(b);
                host.Viewer.ExecuteCommand("MoveToFront");
                // The end of the list is the front.
                Assert.Equal(new DrawObject[] { a, c, d, b }, host.View.DrawObjects);
                host.Viewer.ExecuteCommand("MoveToBack");
                Assert.Equal(new DrawObject[] { b, a, c, d }, host.View.DrawObjects);
                host.Viewer.ExecuteCommand("MoveForward");
                Assert.Equal(new DrawObject[] { a, b, c, d }, host.View.DrawObjects);
                host.Viewer.ExecuteCommand("MoveBack");
                Assert.Equal(new DrawObject[] { b, a, c, d }, host.View.DrawObjects);
                Line e = host.AddLine(0, 0, 1, 1);
                Select(host, a, d);
                host.Viewer.ExecuteCommand("MoveForward");
                // With a and d selected in b, a, c, d, e, a passes c and d passes e, one place
                // each.
                Assert.Equal(new DrawObject[] { b, c, a, e, d }, host.View.DrawObjects);
                host.Viewer.CommandManager.Undo();
                host.Viewer.ExecuteCommand("MoveBack");
                // MoveBack moves a to the start and d one place back past c.
                Assert.Equal(new DrawObject[] { a, b, d, c, e }, host.View.DrawObjects);
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new DrawObject[] { b, a, c, d, e }, host.View.DrawObjects);
                // Adjacent b and a each move one place; d cannot pass e at the front.
                Select(host, b, a, d, e);
                host.Viewer.ExecuteCommand("MoveForward");
                Assert.Equal(new DrawObject[] { c, b, a, d, e }, host.View.DrawObjects);
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new DrawObject[] { b, a, c, d, e }, host.View.DrawObjects);
            }
        }

        [Fact]
        public void MirrorKeepsTextReadable()
        {
            using (Host host = new Host())
            {
                Line line = host.AddLine(0, 0, 100, 0);
                TextDrawObject text = new TextDrawObject() { Text = "Hi", Height = 10, Position = new PointF(0, 10), Layer = host.Layer };
                host.View.DrawObjects.Add(text);
                Select(host, line, text);
                host.Viewer.ExecuteCommand("MirrorHorizontally");
                // The selection spans x 0 to 100. The text's box mirrors to 88 to 100, but its own
                // matrix is not flipped, while the line's is.
                Assert.Equal(new RectangleF(88, 10, 12, 10), text.BoundingRectangle);
                Assert.Equal(new[] { 1F, -1F }, new[] { text.GetMatrix().Elements[0], line.GetMatrix().Elements[0] });
                host.Viewer.CommandManager.Undo();
                host.Viewer.ExecuteCommand("MirrorVertically");
                // The selection spans y 0 to 20, so the text box from 10 to 20 moves to 0 to 10.
                // As before, only the line's matrix flips.
                Assert.Equal(new RectangleF(0, 0, 12, 10), text.BoundingRectangle);
                Assert.Equal(new[] { 1F, -1F }, new[] { text.GetMatrix().Elements[3], line.GetMatrix().Elements[3] });

                // In a moved group the counter-flip is made in world space too.
                host.Viewer.CommandManager.Undo();
                host.Viewer.ExecuteCommand("Group");
                // Moves the new group by (100, 50). The expected boxes that follow are the
                // ungrouped results shifted by that amount.
                host.View.Selection.Transform(new Matrix2d(1, 0, 0, 1, 100, 50));
                host.Viewer.ExecuteCommand("MirrorHorizontally");
                Assert.Equal(new RectangleF(188, 60, 12, 10), text.BoundingRectangle);
                host.Viewer.CommandManager.Undo();
                host.Viewer.ExecuteCommand("MirrorVertically");
                Assert.Equal(new RectangleF(100, 50, 12, 10), text.BoundingRectangle);
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new RectangleF(100, 60, 12, 10), text.BoundingRectangle);
            }
        }

        [Fact]
        public void ChangeDisplayUnitsIsOneUndoStep()
        {
            using (Host host = new Host())
            {
                Units service = new Units();
                // Registers the fake units service with the application's service container, so
                // the command also updates the service.
                new RenvizoApplication().ServiceContainer.AddService(typeof(IDrawingUnitsService), service);
                var dimension = new DimensionDrawObjectCollection() { Layer = host.Layer };
                dimension.SetPoints(new[] { new PointF(0, 0), new PointF(254, 0) });
                host.View.DrawObjects.Add(dimension);
                Assert.True(host.Viewer.ExecuteCommand("ChangeDisplayUnits", DrawingUnits.Inches, 2));
                Func<string> units = () => string.Join(" ", host.View.DisplayUnits, host.View.DisplayPrecision, dimension.DisplayUnits, service.DisplayUnits, service.DisplayPrecision);
                // The view, the dimension and the service all change in one step.
                Assert.Equal("Inches 2 Inches Inches 2", units());
                Assert.True(host.Viewer.CommandManager.Undo());
                // One undo restores the view's millimetres and precision 1, as well as the
                // service's Feet and 3.
                Assert.Equal("Millimeters 1 Millimeters Feet 3", units());
            }
        }

        [Fact]
        public void RenameViewTitleIsUndoable()
        {
            using (Host host = new Host())
            {
                // Without a title argument, the command does nothing and returns false.
                Assert.False(host.Viewer.ExecuteCommand("RenameViewTitle"));
                Assert.True(host.Viewer.ExecuteCommand("RenameViewTitle", "Stage rack"));
                Assert.Equal("Stage rack", host.View.Title);
                host.Viewer.CommandManager.Undo();
                Assert.Equal("Test", host.View.Title);
            }
        }

        [Fact]
        public void GroupsAndUngroupsPlainGroupsOnly()
        {
            using (Host host = new Host())
            {
                Line a = host.AddLine(0, 0, 1, 1), b = host.AddLine(0, 0, 1, 1);
                Select(host, a, b);
                host.Viewer.ExecuteCommand("Group");
                DrawObjectCollection group = Assert.IsType<DrawObjectCollection>(Assert.Single(host.View.DrawObjects));
                // When a plain group is selected, the GroupUngroup state shows as checked.
                Assert.True(host.Viewer.UpdateCommand("GroupUngroup").Checked);
                host.Viewer.ExecuteCommand("Ungroup");
                Assert.Equal(new DrawObject[] { a, b }, host.View.DrawObjects);
                // Ungrouping puts the members back in place and in order, and selects them.
                Assert.Equal(new DrawObject[] { a, b }, host.View.Selection);

                host.Viewer.ExecuteCommand("UnlockTool");
                // With the unlock tool active, Group is disabled even though two objects are
                // selected.
                Assert.False(host.Viewer.UpdateCommand("Group").Enabled);
                host.Viewer.ExecuteCommand("SelectionTool");
                Select(host, new ProductInstanceDrawObjectCollection());
                // A product-instance collection can never be ungrouped.
                Assert.False(host.Viewer.UpdateCommand("Ungroup").Enabled);
                group.ExtraDataCollection.Add(new Renvizo.Attribute("Name", "Kept"));
                Select(host, group);
                // Once it holds extra data, the former plain group can no longer be ungrouped.
                Assert.False(host.Viewer.UpdateCommand("Ungroup").Enabled);
            }
        }

        [Fact]
        public void UpdateAttributesAddsMissingNamesToEveryCable()
        {
            using (Host host = new Host())
            {
                Cable cable = new Cable();
                cable.ExtraDataCollection.Add(new Renvizo.Attribute("Length", "3 m"));
                DrawObjectCollection group = new DrawObjectCollection();
                group.Add(cable);
                host.View.DrawObjects.Add(group);
                Line line = host.AddLine(0, 0, 1, 1);
                // Names come one per line, and the blank line is skipped. The command returns
                // false even though it changes the cable nested in the group.
                Assert.False(host.Viewer.ExecuteCommand("UpdateAttributes", "Length\r\n\r\nColour"));
                // The existing value is kept, and the missing name is appended with a value that
                // prints as empty.
                Assert.Equal(new[] { "Length=3 m", "Colour=" }, cable.ExtraDataCollection.Select(attribute => attribute.Name + "=" + attribute.Value));
                // Objects that are not cables get no attributes.
                Assert.Empty(line.ExtraDataCollection);
            }
        }

        [Fact]
        public void WrappedViewerUndoesGridSizeAndReadsBackCableBridging()
        {
            using (Host host = new Host())
            {
                var properties = TypeDescriptor.GetProperties(host.Viewer);
                var grid = PropertyGridTests.Show(host);
                grid.SelectedObject = host.Viewer;
                // Editing the name in the grid changes the view title as one undoable step.
                PropertyGridTests.Edit(grid, PropertyGridTests.Find(grid, "(Name)"), "Rack");
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal("Test", host.View.Title);
                PropertyGridTests.Edit(grid, PropertyGridTests.Find(grid, "Size").GridItems["X"], 20f);
                // Editing only the X part of the grid size leaves Y at 50.
                Assert.Equal(new PointF(20, 50), host.View.Grid.Increment);
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new PointF(50, 50), host.View.Grid.Increment);
                // The two edits made exactly two undo steps.
                Assert.Equal(0, host.Viewer.CommandManager.UndoCount);

                string[] names = { "CableBridgingEnabled", "CableBridgeDiameter", "BridgeDirection", "CableBridgeBridgeDistance", "BridgeOrientation", "BridgeStyle" };
                object[] values = { true, 40F, Bridged.BridgeDirection.Vertical, 80F, Bridged.BridgeOrientation.AboveOrRight, Bridged.BridgeStyle.Bridge };
                // Each bridging property must read back the value just set through the viewer's
                // property descriptors.
                for (int i = 0; i < names.Length; i++)
                {
                    properties[names[i]].SetValue(host.Viewer, values[i]);
                    Assert.Equal(values[i], properties[names[i]].GetValue(host.Viewer));
                }
            }
        }

        /// <summary>
        /// Places the rectangle on the host's current layer, so commands that skip hidden or locked
        /// layers still act on it.
        /// </summary>
        private static RectangleDrawObject Rect(Host host, float x, float y, float width, float height)
        {
            var rectangle = new RectangleDrawObject() { Rectangle = new RectangleF(x, y, width, height), Layer = host.Layer };
            host.View.DrawObjects.Add(rectangle);
            return rectangle;
        }

        /// <summary>
        /// Replaces the whole selection and keeps the given order.
        /// </summary>
        private static void Select(Host host, params DrawObject[] drawObjects)
        {
            host.View.Selection.Clear();
            host.View.Selection.AddRange(drawObjects);
        }

        /// <summary>
        /// The defaults, Feet and 3, differ from the view's units, so the undo test can tell
        /// restored values from changed ones.
        /// </summary>
        private sealed class Units : IDrawingUnitsService
        {
            public DrawingUnits DisplayUnits { get; set; } = DrawingUnits.Feet;

            public int DisplayPrecision { get; set; } = 3;
        }
    }
}
