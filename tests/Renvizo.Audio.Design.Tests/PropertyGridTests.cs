/*
 * Drives a property grid that is bound to a real Host. Each test adds draw objects to the host's
 * view and selects them through Show. It then finds rows by label through Find and writes values
 * through Edit, the way a user typing into a row would. It checks the model, the viewer's undo
 * stack and the grid's events. A private in-memory IProjectService, registered in the constructor,
 * keeps attribute collections per product-instance GUID, so assertions read the same collections
 * that edits change. AddingEditorService answers modal editors and drop-downs, and
 * Application.Idle is raised after selecting or undoing before rows are read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Project;
using Renvizo.Project.Design;
using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class PropertyGridTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every fact, so each test starts with an empty
        /// attribute store.
        /// </summary>
        private readonly ProjectService service = new ProjectService();

        /// <summary>
        /// Registers this instance's store under IProjectService, so grid code that resolves the
        /// service through the application's container sees the attributes that AddSymbol seeds.
        /// </summary>
        public PropertyGridTests()
        {
            new RenvizoProjectApplication().ServiceContainer.AddService(typeof(IProjectService), this.service);
        }

        [Fact]
        public void SelectingAProductSymbolShowsItsProductAndEditsReachIt()
        {
            using (Host host = new Host())
            {
                // The symbol's layer is cleared so that the Layer row later has to offer a layer
                // it does not hold; undoing the pick must bring back null.
                ProductInstanceDrawObjectCollection symbol = this.AddSymbol(host);
                symbol.Layer = null;
                host.AddLine(0, 0, 100, 0);
                PropertyGrid grid = Show(host, symbol);

                // The rows show the product and instance values given in AddSymbol.
                Assert.Equal("Amp 1", Find(grid, "(Name)").Value);
                Assert.Equal("Power amplifier", Find(grid, "Description").Value);
                Assert.Equal("PA-2", Find(grid, "Model Number").Value);
                Assert.Equal("Acme", Find(grid, "Manufacturer").Value);

                // Renaming goes in as one command: a single Undo puts "Amp 1" back.
                Edit(grid, Find(grid, "(Name)"), "Amp 2");
                Assert.Equal("Amp 2", symbol.ProductInstance.Name);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal("Amp 1", symbol.ProductInstance.Name);

                // The symbol holds no layer, yet its row offers the view's; then the row Mono focuses silently.
                GridItem layer = Find(grid, "Layer");
                grid.SelectedGridItem = layer;
                // The grid's protected EditValue is reached by reflection, with a service whose
                // drop-down picks "Front View"; that entry must resolve to the host's layer.
                Assert.True((bool)layer.GetType().GetMethod("EditValue").Invoke(layer, new object[] { new AddingEditorService() }));
                Assert.Same(host.Layer, symbol.Layer);
                Application.RaiseIdle(EventArgs.Empty);
                // Two commands are now stacked, the layer pick and then the handle change. Undo is
                // last-in-first-out: the first Undo turns sizing back off, and the second leaves
                // the layer null again.
                Edit(grid, Find(grid, "Handle Behavior"), HandleBehaviorKind.Size);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.False(symbol.IsSizingEnabled);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Null(symbol.Layer);
            }
        }

        [Fact]
        public void EditingAnAttributeRecordsOneUndoableCommandAndRaisesProductInstanceChanged()
        {
            using (Host host = new Host())
            {
                ProductInstanceDrawObjectCollection symbol = this.AddSymbol(host);
                PropertyGrid grid = Show(host, symbol);
                List<ProductInstance> changed = new List<ProductInstance>();
                // Each raised event's instance is collected so that the assertion checks both the
                // number of events and which instance they named.
                grid.ProductInstanceChanged += (sender, e) => changed.Add(e.ProductInstance);

                Edit(grid, Find(grid, "Attribute1"), "4 ohm");

                // The service hands back the same collection AddSymbol filled, because it caches
                // one collection per GUID.
                AttributeCollection attributes = this.service.GetInstanceAttributes(symbol.ProductInstance.Guid);
                Assert.Equal("4 ohm", attributes["Attribute1"].Value);
                // Exactly one event fired, carrying the symbol's instance.
                Assert.Equal(new[] { symbol.ProductInstance }, changed);
                Assert.Equal(1, host.Viewer.CommandManager.UndoCount);
                Application.RaiseIdle(EventArgs.Empty);
                // Undo returns the value to the seeded "8 ohm". After the next idle the row reads
                // it back, so the grid is not left showing the undone "4 ohm".
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal("8 ohm", attributes["Attribute1"].Value);
                Application.RaiseIdle(EventArgs.Empty);
                Assert.Equal("8 ohm", Find(grid, "Attribute1").Value);
            }
        }

        [Fact]
        public void FlattenedAttributesShowAsRowsWithoutTheNestedEntry()
        {
            using (Host host = new Host())
            {
                ProductInstanceDrawObjectCollection symbol = this.AddSymbol(host);
                // Show is called with no selection; the selection and a flattened wrapper are then
                // set on the grid by hand.
                PropertyGrid grid = Show(host);
                grid.Selection = host.View.Selection;
                grid.SelectedObject = new WrappedProductInstanceDrawObject(symbol, this.service) { FlattenAttributes = true };
                Application.RaiseIdle(EventArgs.Empty);

                GridItem attribute = Find(grid, "Attribute1");
                Assert.Equal("8 ohm", attribute.Value);
                // With FlattenAttributes set, Attribute1 sits straight under a category, and no
                // "Attributes" row exists to nest it.
                Assert.Equal(GridItemType.Category, attribute.Parent.GridItemType);
                Assert.Null(Find(grid, "Attributes"));

                // Edited, undone and edited again, the row undoes to the value the undo restored.
                for (int i = 0; i < 2; i++)
                {
                    Edit(grid, Find(grid, "Handle Behavior"), HandleBehaviorKind.Size);
                    host.Viewer.CommandManager.Undo();
                    Application.RaiseIdle(EventArgs.Empty);
                }
                Assert.False(symbol.IsSizingEnabled);

                // A wrapper of the bare instance has no symbol to size.
                grid.SelectedObject = new WrappedProductInstanceDrawObject(symbol.ProductInstance, this.service);
                Assert.Equal(HandleBehaviorKind.Move, Find(grid, "Handle Behavior").Value);
            }
        }

        [Fact]
        public void EditingAPropertyOfTwoSelectedLinesRecordsOneTransactionThatUndoesBoth()
        {
            using (Host host = new Host())
            {
                Line first = host.AddLine(0, 0, 100, 0);
                Line second = host.AddLine(0, 50, 100, 50);
                PropertyGrid grid = Show(host, first, second);

                // One edit through the grid sets both selected lines.
                Edit(grid, Find(grid, "Line Width"), 3f);
                Assert.Equal(new[] { 3f, 3f }, new[] { first.PenWidth, second.PenWidth });
                Edit(grid, Find(grid, "Line Width"), 5f);
                // Two edits give two commands: each edit is one transaction covering both lines,
                // not one command per line.
                Assert.Equal(2, host.Viewer.CommandManager.UndoCount);

                // The baseline moved on with the first edit, so undo steps back through 3 to 1.
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new[] { 3f, 3f }, new[] { first.PenWidth, second.PenWidth });
                host.Viewer.CommandManager.Undo();
                Assert.Equal(new[] { 1f, 1f }, new[] { first.PenWidth, second.PenWidth });

                // An edit the view vetoes is not recorded.
                host.View.OnChanging += (sender, e) => e.ContinueChanging = false;
                Edit(grid, Find(grid, "Line Width"), 7f);
                // Both earlier commands were undone, so a count of zero shows the vetoed edit
                // added nothing.
                Assert.Equal(0, host.Viewer.CommandManager.UndoCount);

                // A viewer with no view yet vetoes nothing.
                grid.Viewer = new AudioViewer();
                grid.SelectedObject = first;
                Edit(grid, Find(grid, "Line Width"), 9f);
                Assert.Equal(1, host.Viewer.CommandManager.UndoCount);
            }
        }

        [Fact]
        public void AMixedSelectionShowsOnlyPropertiesMarkedForMultipleSelection()
        {
            using (Host host = new Host())
            {
                RectangleDrawObject rectangle = new RectangleDrawObject() { Layer = host.Layer };
                RoundedRectangleDrawObject rounded = new RoundedRectangleDrawObject() { Layer = host.Layer };
                host.View.DrawObjects.Add(rectangle);
                host.View.DrawObjects.Add(rounded);
                PropertyGrid grid = Show(host, rectangle, rounded);

                // A property shared by both shape types appears, while the rectangle-only
                // "Rectangle" row is left out for the mixed selection.
                Assert.NotNull(Find(grid, "Line Width"));
                Assert.Null(Find(grid, "Rectangle"));
            }
        }

        [Fact]
        public void ASelectionOverTheViewerLimitShowsAsOneSummary()
        {
            using (Host host = new Host())
            {
                // With a limit of 1, the two selected lines exceed the limit. The grid shows a
                // single summary row whose "Selected Count" is 2, instead of the lines' own
                // properties.
                host.Viewer.SelectionLimit = 1;
                PropertyGrid grid = Show(host, host.AddLine(0, 0, 100, 0), host.AddLine(0, 50, 100, 50));

                Assert.Equal(2, Find(grid, "Selected Count").Value);
                Assert.Null(Find(grid, "Line Width"));
            }
        }

        [Fact]
        public void ANewAttributeFromTheCollectionEditorGetsANameThatDoesNotClash()
        {
            using (Host host = new Host())
            {
                ProductInstanceDrawObjectCollection symbol = this.AddSymbol(host);
                PropertyGrid grid = Show(host, symbol);
                GridItem item = Find(grid, "Attributes");
                grid.SelectedGridItem = item;

                // The collection editor opens through reflection. The service clicks Add twice and
                // then OK, so two new attributes are expected.
                Assert.True((bool)item.GetType().GetMethod("EditValue").Invoke(item, new object[] { new AddingEditorService() }));

                AttributeCollection attributes = this.service.GetInstanceAttributes(symbol.ProductInstance.Guid);
                // The new names skip the existing Attribute1 and continue at 2 and 3. Both
                // additions come from one command, so a single Undo removes both.
                Assert.Equal(new[] { "Attribute1", "Attribute2", "Attribute3" }, attributes.Select(attribute => attribute.Name));
                Assert.Equal(1, host.Viewer.CommandManager.UndoCount);
                Assert.True(host.Viewer.CommandManager.Undo());
                Assert.Equal(new[] { "Attribute1" }, attributes.Select(attribute => attribute.Name));

                // The next edit after the undo writes back no undone attribute.
                Application.RaiseIdle(EventArgs.Empty);
                Edit(grid, Find(grid, "Attribute1"), "4 ohm");
                Assert.Equal(new[] { "Attribute1" }, attributes.Select(attribute => attribute.Name));
            }
        }

        [Fact]
        public void AttributesOfAGroupAndOfACableShowAsRowsAndAnEditIsOneUndoableStep()
        {
            // The same checks run for a plain group and for a Cable, each on its own host.
            foreach (DrawObjectCollection drawObject in new[] { new DrawObjectCollection(), new Cable() })
            {
                using (Host host = new Host())
                {
                    drawObject.ExtraDataCollection.Add(new Attribute("Channels", "8"));
                    host.View.DrawObjects.Add(drawObject);
                    PropertyGrid grid = Show(host, drawObject);
                    // The "Channels" row comes from the object's ExtraDataCollection. After one
                    // Undo the stack is empty, which proves the edit was exactly one command.
                    Edit(grid, Find(grid, "Channels"), "24");
                    Assert.Equal("24", drawObject.ExtraDataCollection["Channels"].Value);
                    Assert.True(host.Viewer.CommandManager.Undo());
                    Assert.Equal("8", drawObject.ExtraDataCollection["Channels"].Value);
                    Assert.Equal(0, host.Viewer.CommandManager.UndoCount);
                }
            }
        }

        /// <summary>
        /// Docks a new grid on the host's form and puts every given object into the view's
        /// selection. It attaches the viewer and then the selection, and raises Idle before
        /// returning; callers read rows straight after Show.
        /// </summary>
        internal static PropertyGrid Show(Host host, params DrawObject[] selected)
        {
            PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Right };
            host.Form.Controls.Add(grid);
            foreach (DrawObject drawObject in selected)
            {
                host.View.Selection.Add(drawObject);
            }
            grid.Viewer = host.Viewer;
            grid.Selection = host.View.Selection;
            Application.RaiseIdle(EventArgs.Empty);
            return grid;
        }

        /// <summary>
        /// Walks up from the selected row to the root, then searches three levels below it for a
        /// Property row with a matching label. It returns null when no row matches, which tests use
        /// to assert that a row is absent. The grid must already have a selected item.
        /// </summary>
        internal static GridItem Find(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            return Rows(root, 3).FirstOrDefault(item => item.GridItemType == GridItemType.Property && item.Label == label);
        }

        /// <summary>
        /// Pre-order walk that yields each child before its descendants. A depth of 1 yields only
        /// direct children. From Find's depth of 3, it reaches categories, their properties and one
        /// level of nested rows.
        /// </summary>
        private static IEnumerable<GridItem> Rows(GridItem parent, int depth)
        {
            foreach (GridItem item in parent.GridItems)
            {
                yield return item;
                foreach (GridItem child in depth > 1 ? Rows(item, depth - 1) : new GridItem[0])
                {
                    yield return child;
                }
            }
        }

        /// <summary>Focuses a row and sets its value as Mono's grid does when the user types one.</summary>
        internal static void Edit(PropertyGrid grid, GridItem item, object value)
        {
            grid.SelectedGridItem = item;
            // Selects the SetValue(object, out string) overload by its parameter types; the null
            // slot receives the error text.
            item.GetType().GetMethod("SetValue", new[] { typeof(object), typeof(string).MakeByRefType() }).Invoke(item, new object[] { value, null });
        }

        /// <summary>
        /// Seeds Attribute1 = "8 ohm" in the service for a new instance "Amp 1" of a new product.
        /// The symbol goes on the host's layer and into the view, where tests can select it.
        /// </summary>
        private ProductInstanceDrawObjectCollection AddSymbol(Host host)
        {
            ProductInstance instance = new ProductInstance(new Product(Guid.NewGuid(), "Power amplifier", "PA-2", "Acme"), "Amp 1");
            this.service.GetInstanceAttributes(instance.Guid).Add(new Attribute("Attribute1", "8 ohm"));
            ProductInstanceDrawObjectCollection symbol = new ProductInstanceDrawObjectCollection() { ProductInstance = instance, Layer = host.Layer };
            host.View.DrawObjects.Add(symbol);
            return symbol;
        }

        /// <summary>
        /// Creates an empty collection on the first request for a GUID and returns that same object
        /// on every later call, so edits and assertions share it.
        /// </summary>
        private class ProjectService : IProjectService
        {
            private readonly Dictionary<Guid, AttributeCollection> attributes = new Dictionary<Guid, AttributeCollection>();

            public AttributeCollection GetInstanceAttributes(Guid productInstanceGuid)
            {
                if (!this.attributes.ContainsKey(productInstanceGuid))
                {
                    this.attributes[productInstanceGuid] = new AttributeCollection();
                }
                return this.attributes[productInstanceGuid];
            }
        }

        /// <summary>Plays the user of an editor: in a dialog Add twice, then OK; in a drop-down picks Front View.</summary>
        private class AddingEditorService : IWindowsFormsEditorService
        {
            public void CloseDropDown()
            {
            }

            /// <summary>
            /// Assumes the drop-down control is a ListBox. If "Front View" is missing,
            /// FindStringExact returns -1 and the selection is cleared.
            /// </summary>
            public void DropDownControl(Control control)
            {
                ((ListBox)control).SelectedIndex = ((ListBox)control).FindStringExact("Front View");
            }

            /// <summary>
            /// Reports OK whatever the dialog did after the clicks.
            /// </summary>
            public DialogResult ShowDialog(Form dialog)
            {
                Click(dialog, "Add");
                Click(dialog, "Add");
                Click(dialog, "OK");
                return DialogResult.OK;
            }

            /// <summary>
            /// Searches every descendant, not just direct children, and strips '&amp;' mnemonic
            /// markers before comparing text. Every matching button gets its protected OnClick,
            /// invoked by reflection.
            /// </summary>
            private static void Click(Control parent, string text)
            {
                foreach (Control control in parent.Controls)
                {
                    if (control is Button && control.Text.Replace("&", string.Empty) == text)
                    {
                        typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
                    }
                    Click(control, text);
                }
            }
        }
    }
}

