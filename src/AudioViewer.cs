/*
 * A drawing control for AudioView documents, built on the Renvizo Viewer, that turns named UI
 * commands into edits on the current view. Load runs Initialize once outside design mode.
 * Initialize registers the drawing tools by name, adds the snaps and binds each command name to a
 * handler in the CommandDictionary. ExecuteCommand dispatches through that dictionary, and
 * UpdateCommand reports enabled and checked states from the current selection and view. Most edits
 * gather several commands into one CommandManager transaction and then Commit and Do it together.
 * A ProductInstanceCollection, once set, drives symbols: added instances get a symbol loaded
 * through the product provider, and removed ones take their symbols away; connecting product
 * symbols can shift side-view layers by an offset stored on the target, which removing the
 * connection reverses.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using Renvizo.Design;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Drawing.Design.Commands;
using Renvizo.Serialization;
using Renvizo.Project;
using Renvizo.Project.Design;

using ICSharpCode.SharpZipLib.GZip;
using System.IO;

using Image = Renvizo.Drawing.Image;

namespace Renvizo.Audio.Design
{
    [TypeDescriptionProvider(typeof(AudioViewerTypeDescriptionProvider))]
    public partial class AudioViewer : Renvizo.Drawing.Design.Viewer, ICommandTarget
    {
        /// <summary>
        /// Toggle command names are looked up here by SelectTool when a toggle becomes active, so a
        /// toggle whose name has no entry here cannot select a tool.
        /// </summary>
        private Dictionary<string, Renvizo.Drawing.Design.ITool> tools = new Dictionary<string, Renvizo.Drawing.Design.ITool>();

        /// <summary>
        /// The four snaps kept as fields are the ones the SnapTo* commands flip and UpdateCommand
        /// reports as checked; all four start disabled in Initialize.
        /// </summary>
        private Renvizo.Drawing.Design.ISnap snapToGrid;
        private Renvizo.Drawing.Design.ISnap snapToPath;
        private Renvizo.Drawing.Design.ISnap snapToOrthogonal;
        private Renvizo.Drawing.Design.ISnap snapToGuidelines;

        /// <summary>
        /// Clipboard format under which Copy records whether the copied objects came from a front
        /// or a rear view; PasteToCurrentLayer reads it back, comparing against RearSource and
        /// FrontSource, to decide whether to mirror the paste.
        /// </summary>
        public const string SourceEnvironmentClipboardFormat = @"Renvizo:SourceEnvironment";
        public const string RearSource = @"Rear";
        public const string FrontSource = @"Front";

        /// <summary>
        /// Supplies symbol bytes to LoadDrawing on every call, but the two drag-drop handlers
        /// receive the reference it holds when Initialize runs.
        /// </summary>
        private IProductProvider productProvider;
        private ProductInstanceCollection productInstances;
        /// <summary>
        /// Cached document shared by Page Setup and Print, created on first use by
        /// InitializePrinting; Print Preview builds its own document instead.
        /// </summary>
        private AudioPrintDocument printDocument;
        /// <summary>
        /// Backing value for MonochromePrinting; the setter pushes changes to the cached document,
        /// and fallback documents from GetPrintDocument start with it.
        /// </summary>
        private bool monochromePrinting;

        /// <summary>
        /// Created with the field rather than in Initialize, so SetViewerOnly can reach it before
        /// Load has run.
        /// </summary>
        private Renvizo.Drawing.Design.SelectionTool selectionTool = new Renvizo.Drawing.Design.SelectionTool();

        /// <summary>
        /// Holds the tool toggle commands; its ActiveCommandChanged event is what selects the
        /// matching tool.
        /// </summary>
        private ToggleCommandGroup toolsCommandGroup = new ToggleCommandGroup();
        private CommandDictionary commands = new CommandDictionary();
        private PageLayoutType pageLayout = new PageLayoutType();

        /// <summary>
        /// layerNames and layerDisplayed are parallel: entry i of layerDisplayed holds the saved
        /// Displayed flag of the layer named at i. LayerNamesToTranslate creates both lazily.
        /// </summary>
        private List<string> layerNames;
        private bool[] layerDisplayed;

        /// <summary>
        /// With X or Y appended, this names the attributes holding the side-view offset applied to
        /// a connection target, so OnConnectionRemoved can reverse it.
        /// </summary>
        private const string LayerOffsetAttributeNamePrefix = "_LayerOffset_";
        /// <summary>
        /// The attribute value "Yes" (m_Yes) marks a symbol as switched for the rail comparison in
        /// OnConnectionAdded; any other value, or no attribute, counts as not switched.
        /// </summary>
        private const string SwitchedLayersAttributeName = "_SwitchedLayers";
        private const string m_Yes = "Yes";
        private const string m_No = "No";
        /// <summary>
        /// Distance between two connection point Y values that counts as one step in
        /// IsRackEnclosure and FindRackUPointsForRail, matched within 0.01.
        /// </summary>
        private const float RackUnit = 444.5f;

        /// <summary>
        /// Initialize waits for the Load event, and AudioViewer_Load skips it in design mode, so
        /// tools and commands exist only once the control has loaded at run time.
        /// </summary>
        public AudioViewer()
        {
            InitializeComponent();
            this.Load += new EventHandler(AudioViewer_Load);
        }

        public void SwitchingAway()
        {
            DestroyBuffers();
        }

        /// <summary>
        /// The live dictionary, not a copy: adding to it directly registers no toggle command,
        /// while AddDrawingTool does both.
        /// </summary>
        public Dictionary<string, ITool> Tools
        {
            get { return tools; }
        }

        public void SetViewerOnly()
        {
            selectionTool.SetViewerOnly();
        }

        /// <summary>
        /// Runs once from Load. Tools are registered before their toggles, so the closing
        /// ExecuteCommand("SelectionTool") finds its tool. The snaps go into Snaps in this order:
        /// diagonal, orthogonal, grid, guidelines, path, connection, module target.
        /// </summary>
        private void Initialize()
        {
            // The diagonal snap is off and no command flips it. It is attached, keyed to Shift, to
            // the selection tool and to the line, rectangle, rounded-rectangle and circle tools.
            ISnap snapToDiagonal = new SnapToDiagonal();
            snapToDiagonal.Enabled = false;
            this.Snaps.Add(snapToDiagonal);

            // Double-clicking with the selection or unlock tool runs Properties; a right-click
            // goes to selectionTool_RightClick.
            selectionTool.DoubleClick += selectionTool_DoubleClick;
            selectionTool.RightClick += selectionTool_RightClick;
            selectionTool.AddDynamicSnap(snapToDiagonal, Keys.Shift);
            tools["SelectionTool"] = selectionTool;

            UnlockTool unlockTool = new UnlockTool();
            unlockTool.DoubleClick += selectionTool_DoubleClick;
            tools["UnlockTool"] = unlockTool;

            tools["ZoomInTool"] = new ZoomTool();
            tools["ZoomOutTool"] = new ZoomOutTool();

            // Dimension, line, rectangle and similar tools are generic NewObjectTool instances,
            // each given the draw object type it creates; MultiClickTool does the same for
            // polylines and cables.
            tools["DimensionTool"] = new NewObjectTool(typeof(DimensionDrawObjectCollection));

            CalloutTool calloutTool = new CalloutTool();
            calloutTool.OnEditText += calloutTool_OnEditText;
            tools["CallOutTool"] = calloutTool;

            NewObjectTool newObjectTool = new NewObjectTool(typeof(Line));
            newObjectTool.AddDynamicSnap(snapToDiagonal, Keys.Shift);
            tools["LineTool"] = newObjectTool;

            newObjectTool = new NewObjectTool(typeof(RectangleDrawObject));
            newObjectTool.AddDynamicSnap(snapToDiagonal, Keys.Shift);
            tools["RectangleTool"] = newObjectTool;

            newObjectTool = new MultiClickTool(typeof(PolyLineDrawObject));
            tools["PolyLineTool"] = newObjectTool;

            newObjectTool = new NewObjectTool(typeof(RoundedRectangleDrawObject));
            newObjectTool.AddDynamicSnap(snapToDiagonal, Keys.Shift);
            tools["RoundedRectangleTool"] = newObjectTool;

            newObjectTool = new NewObjectTool(typeof(ArcDrawObject));
            newObjectTool.AddDynamicSnap(snapToDiagonal, Keys.Shift);
            tools["CircleTool"] = newObjectTool;

            tools["TextTool"] = new TextTool();
            tools["CableTool"] = new MultiClickTool(typeof(ConnectorDrawObjectCollection));
            tools["DogLegTool"] = new NewObjectTool(typeof(DogLeg));
            tools["CableLabelTool"] = new CableLabelTool();
            tools["CableArcTool"] = new CableArcTool();
            ImageTool imageTool = new ImageTool();
            imageTool.OnImageAdded += imageTool_OnImageAdded;
            tools["ImageTool"] = imageTool;
            tools["RotationTool"] = new RotationTool() { SnapIncrement = 2.5f };

            // Each command name is bound to a handler returning bool, which ExecuteCommand passes
            // back. ChangeDisplayUnits and RenameViewTitle return false on bad arguments, and
            // Delete returns false when the control lacks focus.
            Commands.Add("ZoomToDocument", ZoomToDocument);
            Commands.Add("ZoomToRectangle", ZoomToRectangle);
            Commands.Add("Delete", Delete);
            Commands.Add("PageSetup", PageSetup);
            Commands.Add("Print", Print);
            Commands.Add("PrintPreview", PrintPreview);
            Commands.Add("EditCut", EditCut);
            Commands.Add("EditCopy", EditCopy);
            Commands.Add("EditPaste", EditPaste);
            Commands.Add("EditPasteArray", EditPasteArray);
            Commands.Add("SnapToGrid", SnapToGrid);
            Commands.Add("SnapToPath", SnapToPath);
            Commands.Add("SnapToGuidelines", SnapToGuidelines);
            Commands.Add("SnapToOrthogonal", SnapToOrthogonal);
            Commands.Add("ViewFront", ViewFrontHandler);
            Commands.Add("ViewRear", ViewRearHandler);
            Commands.Add("ViewPlan", ViewPlanHandler);
            Commands.Add("ViewSide", ViewSideHandler);
            Commands.Add("ViewMetalwork", ViewMetalworkHandler);
            Commands.Add("SelectAll", SelectAllHandler);
            Commands.Add("ViewClearances", ClearancesHandler);
            Commands.Add("Properties", PropertiesHandler);
            Commands.Add("Rotate90", Rotate90Handler);
            Commands.Add("ClearSelection", ClearSelection);

            Commands.Add("AlignGridLefts", AlignGridLefts);
            Commands.Add("AlignGridCenters", AlignGridCenters);
            Commands.Add("AlignGridRights", AlignGridRights);
            Commands.Add("AlignGridTops", AlignGridTops);
            Commands.Add("AlignGridMiddles", AlignGridMiddles);
            Commands.Add("AlignGridBottoms", AlignGridBottoms);

            Commands.Add("AlignLefts", AlignLefts);
            Commands.Add("AlignCenters", AlignCenters);
            Commands.Add("AlignRights", AlignRights);
            Commands.Add("AlignTops", AlignTops);
            Commands.Add("AlignMiddles", AlignMiddles);
            Commands.Add("AlignBottoms", AlignBottoms);

            Commands.Add("DistributeHorizontally", DistributeHorizontally);
            Commands.Add("DistributeVertically", DistributeVertically);

            Commands.Add("MoveToFront", MoveToFront);
            Commands.Add("MoveToBack", MoveToBack);
            Commands.Add("MoveForward", MoveForward);
            Commands.Add("MoveBack", MoveBack);

            Commands.Add("MirrorHorizontally", MirrorHorizontal);
            Commands.Add("MirrorVertically", MirrorVertical);
            Commands.Add("ChangeDisplayUnits", ChangeDisplayUnitsHandler);
            Commands.Add("RenameViewTitle", RenameViewTitle);

            // Group, Ungroup and GroupUngroup share one handler, which branches on command.Name.
            Commands.Add("Group", GroupUngroupHandler);
            Commands.Add("Ungroup", GroupUngroupHandler);
            Commands.Add("GroupUngroup", GroupUngroupHandler);
            Commands.Add("UpdateAttributes", UpdateAttributesHandler);

            // Each toggle joins toolsCommandGroup, and a change of active toggle passes its name
            // to SelectTool; the matching tool must therefore be in tools before that toggle is
            // activated.
            toolsCommandGroup.Add(Commands.AddToggle("SelectionTool"));
            toolsCommandGroup.Add(Commands.AddToggle("UnlockTool"));
            toolsCommandGroup.Add(Commands.AddToggle("ConnectionTool"));
            toolsCommandGroup.Add(Commands.AddToggle("ZoomInTool"));
            toolsCommandGroup.Add(Commands.AddToggle("ZoomOutTool"));
            toolsCommandGroup.Add(Commands.AddToggle("DimensionTool"));
            toolsCommandGroup.Add(Commands.AddToggle("RotationTool"));
            toolsCommandGroup.Add(Commands.AddToggle("CallOutTool"));
            toolsCommandGroup.Add(Commands.AddToggle("LineTool"));
            toolsCommandGroup.Add(Commands.AddToggle("PolyLineTool"));
            toolsCommandGroup.Add(Commands.AddToggle("DogLegTool"));
            toolsCommandGroup.Add(Commands.AddToggle("RectangleTool"));
            toolsCommandGroup.Add(Commands.AddToggle("RoundedRectangleTool"));
            toolsCommandGroup.Add(Commands.AddToggle("CircleTool"));
            toolsCommandGroup.Add(Commands.AddToggle("TextTool"));
            toolsCommandGroup.Add(Commands.AddToggle("CableTool"));
            toolsCommandGroup.Add(Commands.AddToggle("CableArcTool"));
            toolsCommandGroup.Add(Commands.AddToggle("ImageTool"));
            toolsCommandGroup.Add(Commands.AddToggle("CableLabelTool"));
            toolsCommandGroup.Add(Commands.AddToggle("PrintAreaSelectionSet"));
            toolsCommandGroup.ActiveCommandChanged += toolsCommandGroup_ActiveCommandChanged;

            snapToOrthogonal = new SnapToOrthogonal();
            snapToOrthogonal.Enabled = false;
            this.Snaps.Add(snapToOrthogonal);

            snapToGrid = new SnapToGrid();
            snapToGrid.Enabled = false;
            this.Snaps.Add(snapToGrid);

            snapToGuidelines = new SnapToGuidelines();
            snapToGuidelines.Enabled = false;
            this.Snaps.Add(snapToGuidelines);

            snapToPath = new SnapToPath();
            snapToPath.Enabled = false;
            this.Snaps.Add(snapToPath);

            ISnap snapToConnection = new SnapToConnection();
            // Connection and module-target snapping are on from the start; the others are toggled
            // by their commands.
            snapToConnection.Enabled = true;
            this.Snaps.Add(snapToConnection);

            ISnap snapToModuleTarget = new SnapToModuleTarget();
            snapToModuleTarget.Enabled = true;
            this.Snaps.Add(snapToModuleTarget);

            // Both drag-drop handlers receive productProvider as it stands at this moment;
            // assigning ProductProvider after Load does not reach them.
            DragDropHandlers.Add(new ProductDragDropHandler(this, productProvider));
            DragDropHandlers.Add(new ProductInstanceDragDropHandler(this, productProvider));

            // Starts with the selection tool active through its toggle, so the toggle group and
            // ActiveTool agree from the outset.
            ExecuteCommand("SelectionTool");
        }

        /// <summary>
        /// Expects args[0] to be a DrawingUnits and args[1] an int precision; the casts throw on
        /// other types. Fewer than two arguments gives false, so ExecuteCommand reports the command
        /// as not carried out.
        /// </summary>
        private bool ChangeDisplayUnitsHandler(Renvizo.Design.UICommand command, object[] args)
        {
            if (args != null && 2 <= args.Length)
            {
                ChangeDisplayUnits((DrawingUnits)args[0], (int)args[1]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one transaction that changes units in up to three places. The first is the
        /// application-wide units service, reached only when both the application and its
        /// ServiceContainer exist. The second is the view itself, and the third is each
        /// DimensionDrawObjectCollection directly among the view's top-level draw objects;
        /// dimensions nested inside groups are not visited.
        /// </summary>
        internal void ChangeDisplayUnits(DrawingUnits units, int precision)
        {
            TransactionCommand transactor = CommandManager.BeginTransaction("ChangeDisplayUnits");
            if (Renvizo.Design.RenvizoApplication.CurrentApplication != null)
            {
                var container = Renvizo.Design.RenvizoApplication.CurrentApplication.GetService(typeof(IServiceProvider)) as System.ComponentModel.Design.ServiceContainer;
                if (container != null)
                {
                    var unitsService = container.GetService(typeof(IDrawingUnitsService)) as IDrawingUnitsService;
                    if (unitsService != null)
                    {
                        CommandManager.Add(new ChangeDisplayUnitsCommand(unitsService, units, precision));
                    }
                }
            }
            CommandManager.Add(new ChangeDisplayUnitsCommand(AudioView, units, precision));
            foreach (DrawObject drawObject in AudioView.DrawObjects)
            {
                DimensionDrawObjectCollection dimensionDrawObjectCollection = drawObject as DimensionDrawObjectCollection;
                if (dimensionDrawObjectCollection != null)
                {
                    CommandManager.Add(new ChangeDisplayUnitsCommand(dimensionDrawObjectCollection, units, precision));
                }
            }
            // Commit closes the transaction before Do applies it; the same Commit-then-Do pair
            // ends the other transactions in this class.
            transactor.Commit();
            transactor.Do();
        }


        /// <summary>
        /// Needs exactly one argument; because of the as cast, a non-string argument sets Title to
        /// null. The change goes through CommandManager.Do as an ObjectCommand on the Title
        /// property.
        /// </summary>
        private bool RenameViewTitle(Renvizo.Design.UICommand command, object[] args)
        {
            if ((args != null) && (args.Length == 1))
            {
                CommandManager.Do(new ObjectCommand("Rename Title", AudioView, "Title", args[0] as string));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grouping needs at least two selected objects and is refused while the unlock tool is the
        /// active toggle.
        /// </summary>
        bool CanGroup()
        {
            return (View != null &&
                    View.Selection.Count > 1 &&
                    ((ToggleCommand)toolsCommandGroup.ActiveCommand).Name != "UnlockTool");
        }
        /// <summary>
        /// Looks for the first selected object whose runtime type is exactly DrawObjectCollection.
        /// The IsAssignableFrom test passes only for that type or its bases, and the is test rules
        /// out bases, so subclasses never qualify. That first match decides alone: any ExtraData
        /// attribute on it gives false, even if a later group has none.
        /// </summary>
        bool CanUngroup()
        {
            if ((View != null) && (View.Selection.Count > 0) && 
                ((ToggleCommand)toolsCommandGroup.ActiveCommand).Name != "UnlockTool")
            {
                foreach (DrawObject drawObject in View.Selection)
                {

                    if (drawObject.GetType().IsAssignableFrom(typeof(DrawObjectCollection)) && drawObject is DrawObjectCollection)
                    {
                        if (drawObject.ExtraDataCollection.Count > 0) return false;

                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// GroupUngroup tries grouping first and falls through to ungrouping only when CanGroup is
        /// false. The handler returns true on every path, even when neither action applied.
        /// </summary>
        bool GroupUngroupHandler(Renvizo.Design.UICommand command, object[] args)
        {
            if (command.Name == "Group" || command.Name == "GroupUngroup")
            {
                if (CanGroup())
                {
                    CommandManager.Do(new GroupCommand(this, View.Selection, true));
                    return true;
                }
            }
            if (command.Name == "Ungroup" || command.Name == "GroupUngroup")
            {
                if (CanUngroup())
                {
                    // The selection is cloned and cleared before the loop, so only the items that
                    // are not plain groups get reselected. Each plain group is ungrouped by its
                    // own GroupCommand inside the one Ungroup transaction.
                    var selection = View.Selection.Clone() as SelectionCollection;

                    View.Selection.Clear();

                    var transactor = CommandManager.BeginTransaction("Ungroup");
                    foreach (var item in selection)
                    {
                        DrawObjectCollection group = item as DrawObjectCollection;
                        // Same exact-type test as in CanUngroup, so subclasses of
                        // DrawObjectCollection are put back into the selection instead of being
                        // ungrouped.
                        if (item.GetType().IsAssignableFrom(typeof(DrawObjectCollection)) && group != null)
                        {
                            SelectionCollection selectionTemp = new SelectionCollection();
                            selectionTemp.Add(group);
                            CommandManager.Add(new GroupCommand(this, selectionTemp, false));
                        }
                        else
                        {
                            View.Selection.Add(item);
                        }
                    }
                    transactor.Commit();
                    transactor.Do();
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a new drawing tool to the list of available drawing tools.
        /// </summary>
        /// <param name="name">The name of the drawing tool.</param>
        /// <param name="tool">The tool reference.</param>
        /// <remarks>To use the drawing tool, call ExecuteCommand(name), where name agrees with the name parameter.</remarks>
        public void AddDrawingTool(string name, ITool tool)
        {
            // An existing name is left alone: neither the tool nor its toggle is replaced.
            if (!tools.ContainsKey(name))
            {
                tools[name] = tool;
                toolsCommandGroup.Add(Commands.AddToggle(name));
            }
        }

        /// <summary>
        /// Re-raised from the image tool with this viewer as the sender.
        /// </summary>
        public event EventHandler<ImageEventArgs> OnImageAdded;
        void imageTool_OnImageAdded(object sender, ImageEventArgs e)
        {
            if (OnImageAdded != null)
            {
                OnImageAdded(this, e);
            }
        }

        /// <summary>
        /// Editing a callout's text raises OnConfigure with a selection holding only that callout,
        /// not the current selection.
        /// </summary>
        void calloutTool_OnEditText(CalloutDrawObjectCollection calloutDrawObject, Viewer viewer)
        {
            if (OnConfigure != null)
            {
                var selection = new SelectionCollection();
                selection.Add(calloutDrawObject);
                OnConfigure(this, new ConfigureEventArgs(View, selection));
            }
        }

        /// <summary>
        /// In design mode nothing is initialized, so the tools and command dictionaries stay empty
        /// there.
        /// </summary>
        protected virtual void AudioViewer_Load(object sender, System.EventArgs e)
        {
            if (DesignMode) return;

            Initialize();
        }

        #region ICommandTarget members
        /// <summary>
        /// The result is that of Commands.Invoke, so a handler that returns false shows up here as
        /// false.
        /// </summary>
        public virtual bool ExecuteCommand(string name, params object[] param)
        {
            if (Commands.Invoke(name, param))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the state a menu or toolbar item should show. Alignment needs two or more
        /// selected objects, distribution three or more, and most other edits one or more. Snap
        /// commands report their snap's Enabled flag as Checked, and names not listed fall through
        /// to Commands.State.
        /// </summary>
        public virtual CommandState UpdateCommand(string name)
        {
            CommandState state = new CommandState();

            switch (name)
            {
                case "AlignLefts":
                case "AlignCenters":
                case "AlignRights":
                case "AlignTops":
                case "AlignMiddles":
                case "AlignBottoms":
                    state.Enabled = AudioView != null && AudioView.Selection.Count > 1;
                    return state;
                
                case "AlignGridLefts":
                case "AlignGridCenters":
                case "AlignGridRights":
                case "AlignGridTops":
                case "AlignGridMiddles":
                case "AlignGridBottoms":
                case "MoveToFront":
                case "MoveToBack":
                case "MoveForward":
                case "MoveBack":
                case "MirrorHorizontally":
                case "MirrorVertically":
                    state.Enabled = AudioView != null && AudioView.Selection.Count > 0;
                    return state;

                case "DistributeHorizontally":
                case "DistributeVertically":
                    state.Enabled = AudioView != null && AudioView.Selection.Count > 2;
                    return state;

                // Only the orthogonal snap sets Pressed as well as Checked.
                case "SnapToOrthogonal":
                    state.Checked = state.Pressed = this.snapToOrthogonal.Enabled;
                    return state;

                case "SnapToGrid":
                    state.Checked = this.snapToGrid.Enabled;
                    return state;

                case "SnapToPath":
                    state.Checked = this.snapToPath.Enabled;
                    return state;

                case "SnapToGuidelines":
                    state.Checked = this.snapToGuidelines.Enabled;
                    return state;

                case "EditCut":
                case "EditCopy":
                case "Delete":
                    state.Enabled = AudioView != null && AudioView.Selection.Count > 0;
                    return state;

                // Whether pasting is possible comes from the base viewer's CanPaste, for both
                // plain and array paste.
                case "EditPaste":
                case "EditPasteArray":
                    state.Enabled = this.CanPaste();
                    return state;

                case "Group":
                    state.Enabled = CanGroup();
                    return state;
                case "Ungroup":
                    state.Enabled = CanUngroup();
                    return state;
                // GroupUngroup shows as checked when exactly one ungroupable group is selected. It
                // is enabled when grouping or that ungroup is possible; two loose shapes selected,
                // for example, give Checked false and Enabled true.
                case "GroupUngroup":
                    state.Checked = AudioView != null && AudioView.Selection.Count == 1 && CanUngroup();
                    state.Enabled = CanGroup() || state.Checked;
                    return state;

                case "Properties":
                case "Rotate90":
                    state.Enabled = (AudioView != null && AudioView.Selection.Count == 1);
                    return state;

                // Each view command is checked when the audio shows that face and enabled by the
                // matching CanView flag; with no AudioView both stay false.
                case "ViewFront":
                    state.Checked = AudioView != null && AudioView.Audio.IsFront();
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewFront;
                    return state;

                case "ViewRear":
                    state.Checked = AudioView != null && AudioView.Audio.IsRear();
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewRear;
                    return state;

                case "ViewPlan":
                    state.Checked = AudioView != null && AudioView.Audio.IsPlan();
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewPlan;
                    return state;

                case "ViewSide":
                    state.Checked = AudioView != null && AudioView.Audio.IsSide();
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewSide;
                    return state;

                case "ViewMetalwork":
                    state.Checked = AudioView != null && AudioView.Audio.Metalwork;
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewMetalwork;
                    return state;

                case "ViewClearances":
                    state.Checked = AudioView != null && AudioView.Audio.Clearances;
                    state.Enabled = AudioView != null && AudioView.Audio.CanViewClearances;
                    return state;

                // Rectangle, rounded-rectangle, circle, dog-leg and rotation tools are disabled
                // while orthogonal snapping is on. If one of them is the active tool at that
                // moment, this query switches to the selection tool, so calling UpdateCommand can
                // change the active tool. A null state from Commands.State is returned as it is.
                default:
                    state = Commands.State(name);
                    if ((state != null) && (name == "RectangleTool" || name == "RoundedRectangleTool" || name == "CircleTool" || name == "DogLegTool" || name == "RotationTool"))
                    {
                        state.Enabled = !snapToOrthogonal.Enabled;
                        if (!state.Enabled &&
                            toolsCommandGroup.ActiveCommand != null &&
                            toolsCommandGroup.ActiveCommand.Name == name)
                        {
                            ExecuteCommand("SelectionTool");
                        }
                    }

                    return state;

            }
        }
        #endregion

        /// <summary>
        /// tools[toolName] throws KeyNotFoundException when the name was never registered.
        /// </summary>
        public void SelectTool(string toolName)
        {
            ActiveTool = tools[toolName];
        }

        public ToggleCommandGroup ToolsCommandGroup
        {
            get { return toolsCommandGroup; }
        }

        /// <summary>
        /// Keeps ActiveTool in step with whichever toggle became active in the group.
        /// </summary>
        void toolsCommandGroup_ActiveCommandChanged(object sender, EventArgs e)
        {
            SelectTool(toolsCommandGroup.ActiveCommand.Name);
        }

        bool ZoomToDocument(UICommand command, object[] args)
        {
            ZoomToDocument();
            return true;
        }

        /// <summary>
        /// With a single RectangleF argument it zooms to that rectangle; otherwise it returns to
        /// the view's LastZoomSettings, and with no view it does nothing. It always reports the
        /// command as handled.
        /// </summary>
        bool ZoomToRectangle(UICommand command, object[] args)
        {
            if ((args.Length == 1) && (args[0] is RectangleF))
            {
                RectangleF rect = (RectangleF)args[0];
                base.ZoomToRectangle(rect);
            }
            else if (View != null)
            {
                base.ZoomToRectangle(View.LastZoomSettings);
            }
            return true;
        }

        /// <summary>
        /// Clears View.Selection directly, without going through CommandManager.
        /// </summary>
        bool ClearSelection(UICommand command, object[] args)
        {
            View.Selection.Clear();
            return true;
        }

        /// <summary>
        /// None leaves an axis unchanged; Min, Mid and Max pick the left or top edge, the centre,
        /// or the right or bottom edge of a bounding rectangle.
        /// </summary>
        private enum AlignEnum
        {
            None,
            Min,
            Mid,
            Max
        }
        /// <summary>
        /// Moves each selected object so that the chosen edge or centre lands on a grid line, by
        /// subtracting its remainder modulo the grid increment; each object gets its own
        /// TransformSelection because each needs a different offset. With increment 10, Left 23
        /// gives dX 3 and a move to 20. C# % keeps the sign, so Left -23 gives dX -3 and a move to
        /// -20; Left 27 also goes to 20, toward zero rather than to the nearest line.
        /// </summary>
        bool AlignToGrid(AlignEnum x, AlignEnum y)
        {
            SelectionCollection selection = AudioView.Selection;

            TransactionCommand transactor = CommandManager.BeginTransaction("Align");

            SelectionCollection temp = new SelectionCollection();
            foreach (DrawObject drawObject in selection)
            {
                RectangleF r = drawObject.BoundingRectangle;
                float dX = 0;
                float dY = 0;

                switch (x)
                {
                    case AlignEnum.Min:
                        dX = (r.Left) % View.Grid.Increment.X;
                        break;

                    case AlignEnum.Mid:
                        dX = ((r.Left + r.Right) / 2) % View.Grid.Increment.X;
                        break;

                    case AlignEnum.Max:
                        dX = r.Right % View.Grid.Increment.X;
                        break;
                }

                switch (y)
                {
                    case AlignEnum.Min:
                        dY = r.Top % View.Grid.Increment.Y;
                        break;

                    case AlignEnum.Mid:
                        dY = ((r.Top + r.Bottom) / 2) % View.Grid.Increment.Y;
                        break;

                    case AlignEnum.Max:
                        dY = r.Bottom % View.Grid.Increment.Y;
                        break;
                }

                Matrix2d matrix = new Matrix2d();
                matrix.Translate(-dX, -dY);

                temp.Clear();
                temp.Add(drawObject);
                CommandManager.Add(new Renvizo.Drawing.Design.Commands.TransformSelection(this, temp, matrix));
            }

			transactor.Commit();
            transactor.Do();

            return true;
        }

        /// <summary>
        /// Aligns every other selected object to the first one in the selection, which stays put.
        /// With Mid on x, a reference spanning 0 to 100 (centre 50) and an object spanning 10 to 30
        /// (centre 20) give a move of dX 30. With fewer than two objects selected nothing happens,
        /// but the command still reports handled.
        /// </summary>
        bool Align(AlignEnum x, AlignEnum y)
        {
            SelectionCollection selection = AudioView.Selection;

            if (selection.Count < 2)
                return true;

            TransactionCommand transactor = CommandManager.BeginTransaction("Align");

            DrawObject drawObject = AudioView.Selection[0];
            RectangleF alignRect = drawObject.BoundingRectangle;

            SelectionCollection temp = new SelectionCollection();
            for (int i = 1; i < selection.Count; i++)
            {
                drawObject = selection[i];
                RectangleF currentRect = drawObject.BoundingRectangle;

                float dX = 0;
                float dY = 0;

                switch (x)
                {
                    case AlignEnum.Min:
                        dX = alignRect.Left - currentRect.Left;
                        break;

                    case AlignEnum.Mid:
                        dX = ((alignRect.Left + alignRect.Right) / 2) - ((currentRect.Left + currentRect.Right) / 2);
                        break;

                    case AlignEnum.Max:
                        dX = alignRect.Right - currentRect.Right;
                        break;
                }

                switch (y)
                {
                    case AlignEnum.Min:
                        dY = alignRect.Top - currentRect.Top;
                        break;

                    case AlignEnum.Mid:
                        dY = ((alignRect.Top + alignRect.Bottom) / 2) - ((currentRect.Top + currentRect.Bottom) / 2);
                        break;

                    case AlignEnum.Max:
                        dY = alignRect.Bottom - currentRect.Bottom;
                        break;
                }

                Matrix2d matrix = new Matrix2d();
                matrix.Translate(dX, dY);

                temp.Clear();
                temp.Add(drawObject);
                CommandManager.Add(new Renvizo.Drawing.Design.Commands.TransformSelection(this, temp, matrix));
            }

			transactor.Commit();
            transactor.Do();

            return true;
        }

        /// <summary>
        /// Children are walked from index 0, the back, toward the front, and each selected one is
        /// sent to index Count - 1. When the commands run in that order, the frontmost selected
        /// object ends on top and the selected objects keep their relative order.
        /// </summary>
        bool MoveToFront(UICommand command, object[] args)
        {
            TransactionCommand transactor = CommandManager.BeginTransaction("Move To Front");
            foreach (DrawObject drawObject in AudioView.DrawObjects.Children.Where(AudioView.Selection.Contains))
                CommandManager.Add(new ChangeOrderCommand(AudioView.DrawObjects, drawObject, AudioView.DrawObjects.Count - 1));

			transactor.Commit();
            transactor.Do();
            return true;
        }

        /// <summary>
        /// Walks the selected children from front to back and sends each to index 0, so the last
        /// one sent, the rearmost, ends at the very back and the relative order is kept.
        /// </summary>
        bool MoveToBack(UICommand command, object[] args)
        {
            TransactionCommand transactor = CommandManager.BeginTransaction("Move To Back");
            foreach (DrawObject drawObject in AudioView.DrawObjects.Children.Where(AudioView.Selection.Contains).Reverse())
                CommandManager.Add(new ChangeOrderCommand(AudioView.DrawObjects, drawObject, 0));

			transactor.Commit();
            transactor.Do();
            return true;
        }

        bool MoveForward(UICommand command, object[] args)
        {
            TransactionCommand transactor = CommandManager.BeginTransaction("Move Forward");
            // Walked from the front, each object stops behind those in front of it that could not move.
            int limit = AudioView.DrawObjects.Children.Count - 1;
            // Each target is one step forward, capped by limit, which drops by one per selected
            // object. With five children and indices 1 and 3 selected, index 3 goes to min(4, 4) =
            // 4, then index 1 goes to min(2, 3) = 2. With 3 and 4 selected, 4 stays at min(5, 4) =
            // 4 and 3 at min(4, 3) = 3, so a block already at the front is not reshuffled. IndexOf
            // is read as each command is built.
            foreach (DrawObject drawObject in AudioView.DrawObjects.Children.Where(AudioView.Selection.Contains).Reverse())
                CommandManager.Add(new ChangeOrderCommand(AudioView.DrawObjects,
                    drawObject,
                    Math.Min(AudioView.DrawObjects.Children.IndexOf(drawObject) + 1, limit--)));

			transactor.Commit();
            transactor.Do();
            return true;
        }

        bool MoveBack(UICommand command, object[] args)
        {
            TransactionCommand transactor = CommandManager.BeginTransaction("Move Back");
            // Walked from the back, each object stops in front of those behind it that could not move.
            int limit = 0;
            // The reverse of MoveForward: one step back, floored by limit, which grows by one per
            // selected object. With indices 0 and 2 selected, 0 stays at max(-1, 0) = 0 and 2 goes
            // to max(1, 1) = 1.
            foreach (DrawObject drawObject in AudioView.DrawObjects.Children.Where(AudioView.Selection.Contains))
                CommandManager.Add(new ChangeOrderCommand(AudioView.DrawObjects,
                    drawObject,
                    Math.Max(AudioView.DrawObjects.Children.IndexOf(drawObject) - 1, limit++)));

			transactor.Commit();
            transactor.Do();
            return true;
        }

        /// <summary>
        /// Recurses into collections first, then flips text, text areas, images and filled
        /// rectangles about their own centre, vertically or horizontally according to bVertical.
        /// Mirror adds these flips before the selection-wide flip, and two reflections about
        /// parallel lines make a move, so these objects land in mirrored positions without their
        /// content reading reversed. An object centred at x 10 in a selection centred at 50 first
        /// flips in place, then moves to 90.
        /// </summary>
        void RecurseReverseText(DrawObject drawObject, bool bVertical)
        {
            IEnumerable<DrawObject> enumerable = drawObject as IEnumerable<DrawObject>;
            if (enumerable != null)
            {
                foreach (DrawObject item in enumerable)
                {
                    RecurseReverseText(item, bVertical);
                }
            }

            // Rectangles count only when they have a Brush; unfilled ones are left to the
            // selection-wide flip alone.
            if (drawObject is TextDrawObject ||
                drawObject is TextAreaDrawObject ||
                drawObject is ImageDrawObject ||
                (drawObject is RectangleDrawObject && (drawObject as RectangleDrawObject).Brush != null))
            {
                RectangleF bounds = drawObject.BoundingRectangle;
                PointF center = new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);

                Matrix2d matrix = new Matrix2d();
                if (bVertical)
                {
                    matrix.Translate(0, center.Y);
                    matrix.Scale(1, -1);
                    matrix.Translate(0, -center.Y);
                }
                else
                {
                    matrix.Translate(center.X, 0);
                    matrix.Scale(-1, 1);
                    matrix.Translate(-center.X, 0);
                }

                CommandManager.Add(new TransformDrawObject(this, drawObject, matrix));
            }
        }

        /// <summary>
        /// All the per-object counter-flips and the single TransformSelection go into one Mirror
        /// transaction, in that order.
        /// </summary>
        void Mirror(Matrix2d matrix, bool bVertical)
        {
            SerializedDragDropHandler handler = new SerializedDragDropHandler();

            SelectionCollection selection = AudioView.Selection;

            TransactionCommand transactor = CommandManager.BeginTransaction("Mirror");
            foreach (DrawObject drawObject in selection)
            {
                RecurseReverseText(drawObject, bVertical);

            }
            CommandManager.Add(new Renvizo.Drawing.Design.Commands.TransformSelection(this, selection, matrix)); transactor.Commit();
            transactor.Do();
        }

        /// <summary>
        /// Reflects about the vertical line through the selection's centre: with a centre of 50, x
        /// 30 becomes 70.
        /// </summary>
        bool MirrorHorizontal(UICommand command, object[] args)
        {
            var bounds = AudioView.Selection.BoundingRectangle;

            Matrix2d matrix = new Matrix2d();
            matrix.Translate(bounds.Left + bounds.Width / 2, 0);
            matrix.Scale(-1, 1);
            matrix.Translate(- (bounds.Left + bounds.Width / 2), 0);

            Mirror(matrix, false);

            return true;
        }

        /// <summary>
        /// After the base copy, the clipboard data is re-wrapped so it also records the source
        /// face. If the audio is neither front nor rear no face is recorded; the rear check runs
        /// second, so it wins if both report true. Clipboard.SetDataObject replaces the clipboard
        /// contents, so only the ClipboardFormat data and the face tag remain.
        /// </summary>
        public void Copy()
        {
            base.Copy();
            if (Clipboard.ContainsData(ClipboardFormat))
            {
                object data = Clipboard.GetData(ClipboardFormat);
                DataObject newData = new DataObject(ClipboardFormat, data);
                if (newData != null)
                {
                    if (AudioView.Audio.IsFront())
                    {
                        newData.SetData(SourceEnvironmentClipboardFormat, FrontSource);
                    }
                    if (AudioView.Audio.IsRear())
                    {
                        newData.SetData(SourceEnvironmentClipboardFormat, RearSource);
                    }
                    Clipboard.SetDataObject(newData);
                }
            }
        }

        /// <summary>
        /// Same as MirrorHorizontal on the other axis: it reflects about the horizontal line
        /// through the selection's centre and passes true, so the counter-flips are vertical.
        /// </summary>
        bool MirrorVertical(UICommand command, object[] args)
        {
            var bounds = AudioView.Selection.BoundingRectangle;

            Matrix2d matrix = new Matrix2d();
            matrix.Translate(0, bounds.Top + bounds.Height / 2, MatrixOrder.Prepend);
            matrix.Scale(1, -1);
            matrix.Translate(0, - (bounds.Top + bounds.Height / 2));

            Mirror(matrix, true);

            return true;
        }

        /// <summary>
        /// The six Align handlers and the six AlignGrid handlers below only choose which axis and
        /// which edge or centre to pass on.
        /// </summary>
        bool AlignLefts(UICommand command, object[] args)
        {
            return Align(AlignEnum.Min, AlignEnum.None);
        }

        bool AlignCenters(UICommand command, object[] args)
        {
            return Align(AlignEnum.Mid, AlignEnum.None);
        }

        bool AlignRights(UICommand command, object[] args)
        {
            return Align(AlignEnum.Max, AlignEnum.None);
        }

        bool AlignTops(UICommand command, object[] args)
        {
            return Align(AlignEnum.None, AlignEnum.Min);
        }

        bool AlignMiddles(UICommand command, object[] args)
        {
            return Align(AlignEnum.None, AlignEnum.Mid);
        }

        bool AlignBottoms(UICommand command, object[] args)
        {
            return Align(AlignEnum.None, AlignEnum.Max);
        }

        bool AlignGridLefts(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.Min, AlignEnum.None);
        }

        bool AlignGridCenters(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.Mid, AlignEnum.None);
        }

        bool AlignGridRights(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.Max, AlignEnum.None);
        }

        bool AlignGridTops(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.None, AlignEnum.Min);
        }

        bool AlignGridMiddles(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.None, AlignEnum.Mid);
        }

        bool AlignGridBottoms(UICommand command, object[] args)
        {
            return AlignToGrid(AlignEnum.None, AlignEnum.Max);
        }

        /// <summary>
        /// Keeps the objects with the leftmost and rightmost centres fixed and spaces the centres
        /// of the others evenly between them, in the order of their current centres. Centres 0, 10
        /// and 40 give the middle object a target of 0 + 1 * 40 / 2 = 20, a move of 10. Widths are
        /// not taken into account, so the gaps between edges differ when the sizes do.
        /// </summary>
        bool DistributeHorizontally(UICommand command, object[] args)
        {

            if (AudioView.Selection.Count < 3)
                return true;

            List<DrawObject> temp = new List<DrawObject>(AudioView.Selection);
            temp.Sort(delegate(DrawObject obj1, DrawObject obj2) { return ((obj1.BoundingRectangle.Right + obj1.BoundingRectangle.Left) / 2).CompareTo((obj2.BoundingRectangle.Right + obj2.BoundingRectangle.Left) / 2); });

            SelectionCollection selection = new SelectionCollection();
            TransactionCommand transactor = CommandManager.BeginTransaction("Distribute Horizontally");
            float left = (temp[0].BoundingRectangle.Left + temp[0].BoundingRectangle.Right) / 2;
            float right = (temp[temp.Count - 1].BoundingRectangle.Left + temp[temp.Count - 1].BoundingRectangle.Right) / 2;
            for (int i = 1; i < temp.Count - 1; i++)
            {
                DrawObject drawObject = temp[i];
                float offset = left + i * (right - left) / (temp.Count - 1) - (drawObject.BoundingRectangle.Left + drawObject.BoundingRectangle.Right) / 2;
                Matrix2d matrix = new Matrix2d();
                matrix.Translate(offset, 0);

                selection.Clear();
                selection.Add(drawObject);
                CommandManager.Add(new Renvizo.Drawing.Design.Commands.TransformSelection(this, selection, matrix));
            }

			transactor.Commit();
            transactor.Do();

            return true;
        }

        /// <summary>
        /// Vertical counterpart of DistributeHorizontally: objects are ordered by vertical centre,
        /// the top and bottom ones stay fixed, and the centres in between are evenly spaced.
        /// </summary>
        bool DistributeVertically(UICommand command, object[] args)
        {
            if (AudioView.Selection.Count < 3)
                return true;

            List<DrawObject> temp = new List<DrawObject>(AudioView.Selection);
            temp.Sort(delegate(DrawObject obj1, DrawObject obj2) { return ((obj1.BoundingRectangle.Top + obj1.BoundingRectangle.Bottom)/2).CompareTo((obj2.BoundingRectangle.Top + obj2.BoundingRectangle.Bottom)/2); });

            SelectionCollection selection = new SelectionCollection();
            TransactionCommand transactor = CommandManager.BeginTransaction("Distribute Vertically");
            float top = (temp[0].BoundingRectangle.Top + temp[0].BoundingRectangle.Bottom)/2;
            float bottom = (temp[temp.Count - 1].BoundingRectangle.Top + temp[temp.Count - 1].BoundingRectangle.Bottom)/2;
            for (int i = 1; i < temp.Count - 1; i++)
            {
                DrawObject drawObject = temp[i];
                float offset = top + i * (bottom - top) / (temp.Count - 1) - (drawObject.BoundingRectangle.Top + drawObject.BoundingRectangle.Bottom) / 2;
                Matrix2d matrix = new Matrix2d();
                matrix.Translate(0, offset);

                selection.Clear();
                selection.Add(drawObject);
                CommandManager.Add(new Renvizo.Drawing.Design.Commands.TransformSelection(this, selection, matrix));
            }

			transactor.Commit();
            transactor.Do();

            return true;
        }

        /// <summary>
        /// The context menu items only route to the named commands, so the enabling rules stay with
        /// the handlers and UpdateCommand.
        /// </summary>
        void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteCommand("Delete");
        }

        void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteCommand("EditCut");
        }

        void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteCommand("EditCopy");
        }

        void pasteToolStripMenuItem1_Click(object sender, System.EventArgs e)
        {
            ExecuteCommand("EditPaste");
        }

        void propertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            ExecuteCommand("Properties");
        }

        /// <summary>
        /// Hands the whole current selection to OnConfigure subscribers; with none subscribed
        /// nothing happens.
        /// </summary>
        bool PropertiesHandler(UICommand command, object[] args)
        {
            if (OnConfigure != null)
            {
                OnConfigure(this, new ConfigureEventArgs(AudioView, AudioView.Selection));
            }
            return true;
        }

        /// <summary>
        /// Rotates the single selected object by 90 about its bounding-box centre through one
        /// TransformSelection; any other selection count is ignored.
        /// </summary>
        bool Rotate90Handler(UICommand command, object[] args)
        {
            if (AudioView.Selection.Count == 1)
            {
                DrawObject selected = AudioView.Selection[0];

                Matrix2d matrix = new Matrix2d();
                matrix.Translate(selected.BoundingRectangle.Left + selected.BoundingRectangle.Width / 2, selected.BoundingRectangle.Top + selected.BoundingRectangle.Height / 2);
                matrix.Rotate(90);
                matrix.Translate(-(selected.BoundingRectangle.Left + selected.BoundingRectangle.Width / 2), - (selected.BoundingRectangle.Top + selected.BoundingRectangle.Height / 2));

                CommandManager.Do(new Renvizo.Drawing.Design.Commands.TransformSelection(this, AudioView.Selection, matrix));
            }
            return true;
        }

        bool ViewFrontHandler(UICommand command, object[] args)
        {
            ChangeView(ViewType.Front);
            return true;
        }

        bool ViewRearHandler(UICommand command, object[] args)
        {
            ChangeView(ViewType.Rear);
            return true;
        }

        bool ViewSideHandler(UICommand command, object[] args)
        {
            ChangeView(ViewType.Side);
            return true;
        }

        bool ViewPlanHandler(UICommand command, object[] args)
        {
            ChangeView(ViewType.Plan);
            return true;
        }

        /// <summary>
        /// Only a real change is recorded: the command is added to CommandManager and then applied,
        /// and otherwise it is dropped.
        /// </summary>
        void ChangeView(ViewType viewType)
        {
            ChangeViewCommand command = new ChangeViewCommand(this, viewType);
            if (command.IsViewChanging())
            {
                CommandManager.Add(command);
                command.Do();
            }
        }

        /// <summary>
        /// Toggles between metalwork and the front view; whenever the result is the front view,
        /// DefaultTextMatrix is reset to identity. Neither step goes through CommandManager.
        /// </summary>
        bool ViewMetalworkHandler(UICommand command, object[] args)
        {
            if (!AudioView.Audio.Metalwork)
            {
                AudioView.Audio.ViewMetalwork();
            }
            else
            {
                AudioView.Audio.ViewFront();
            }
            if (AudioView.Audio.IsFront())
            {
                DefaultTextMatrix = new Matrix2d();
            }
            return true;
        }

        /// <summary>
        /// Selects top-level objects whose layer is displayed and unlocked, plus objects with no
        /// layer. The layer test is redone only when the layer differs from the previous object's,
        /// so a run of objects on one layer reuses the result. Objects are gathered first and added
        /// with a single AddRange.
        /// </summary>
        bool SelectAllHandler(UICommand command, object[] args)
        {
            View.Selection.Clear();
            Layer lastLayer = null;
            bool select = true; //from initialization to the first layer switch
            SelectionCollection temp = new SelectionCollection();
            foreach (DrawObject drawObject in View.DrawObjects)
            {
                Layer layer = drawObject.Layer;
                if (layer != lastLayer)
                {
                    select = layer == null || (layer.Displayed && !layer.Locked);
                    lastLayer = layer;
                }
                if (select)
                {
                    temp.Add(drawObject);
                }
            }
            View.Selection.AddRange(temp);
            return true;
        }

        /// <summary>
        /// Flips the clearance display directly on the audio, outside CommandManager.
        /// </summary>
        bool ClearancesHandler(UICommand command, object[] args)
        {
            AudioView.Audio.Clearances = !AudioView.Audio.Clearances;
            return true;
        }

        /// <summary>
        /// Deleting subscribers can cancel through ChangingEventArgs.ContinueChanging; Deleted is
        /// raised afterwards either way.
        /// </summary>
        public event EventHandler<ChangingEventArgs> Deleting;
        public event EventHandler<ChangedEventArgs> Deleted;

        /// <summary>
        /// Returns false when the control is not focused, and treats an empty selection as handled
        /// with nothing to do. With a ProductInstanceCollection as the only argument, selected
        /// symbols whose instance is in that collection also have their instances removed in the
        /// same transaction. Whether or not a Deleting subscriber cancelled, Deleted is raised with
        /// the selection and the selection is then cleared.
        /// </summary>
        bool Delete(UICommand command, object[] args)
        {
            if (!Focused)
            {
                return false;
            }
            if (AudioView.Selection.Count == 0)
            {
                return true;
            }

            bool continueChanging = true;
            if (Deleting != null)
            {
                var eventArgs = new ChangingEventArgs(AudioView.Selection);
                Deleting(this, eventArgs);
                continueChanging = eventArgs.ContinueChanging;
            }

            if (continueChanging)
            {
                TransactionCommand transactor = CommandManager.BeginTransaction("Delete");
                CommandManager.Do(new Renvizo.Drawing.Design.Commands.RemoveDrawObjects(this, AudioView.Selection));
                // The selection is still intact here, so it can be scanned for product symbols;
                // only symbols at the selection's top level are checked.
                if (args != null && args.Length == 1 && args[0] is ProductInstanceCollection)
                {
                    ProductInstanceCollection productInstances = args[0] as ProductInstanceCollection;
                    List<DrawObject> removedDrawObjects = new List<DrawObject>();
                    foreach (DrawObject candidateDrawObject in AudioView.Selection)
                    {
                        ProductInstanceDrawObjectCollection candidateProductDrawObject = candidateDrawObject as ProductInstanceDrawObjectCollection;
                        if (candidateProductDrawObject != null && candidateProductDrawObject.ProductInstance != null && productInstances.IndexOf(candidateProductDrawObject.ProductInstance) >= 0)
                        {
                            removedDrawObjects.Add(candidateProductDrawObject);
                        }
                    }
                    foreach (ProductInstanceDrawObjectCollection drawObject in removedDrawObjects)
                    {
                        CommandManager.Add(new RemoveProductInstanceCommand(productInstances, drawObject.ProductInstance));
                        productInstances.FireRemoved(drawObject.ProductInstance);
                    }
                }

                transactor.Commit();
                transactor.Do();
            }
            if (Deleted != null)
            {
                Deleted(this, new ChangedEventArgs(AudioView.Selection));
            }
            AudioView.Selection.Clear();
            return true;
        }

        /// <summary>
        /// Copies first, then deletes. When Delete refuses because the control lacks focus, the
        /// copy has still been made and the result is false.
        /// </summary>
        bool EditCut(UICommand command, object[] args)
        {
            Copy();
            return Delete(command, args);
        }

        bool EditCopy(UICommand command, object[] args)
        {
            Copy();
            return true;
        }

        /// <summary>
        /// Opens a dialog seeded with the clipboard contents' bounding width and height and the
        /// view's display units and precision. On OK, the dialog's offsets and counts go to the
        /// base PasteArray with a wait cursor shown meanwhile. An empty clipboard does nothing.
        /// </summary>
        bool EditPasteArray(UICommand cmd, object[] args)
        {
            SelectionCollection temp = ClipboardContents;
            if ((temp != null) && (temp.Count > 0))
            {
                PasteArrayForm f = new PasteArrayForm(temp.BoundingRectangle.Width, temp.BoundingRectangle.Height) { DisplayUnits = AudioView.DisplayUnits, DisplayPrecision = AudioView.DisplayPrecision };
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    base.PasteArray(f.OffsetX, f.OffsetY, f.CountX, f.CountY);
                    this.Cursor = Cursors.Default;
                }
            }
            return true;
        }

        bool EditPaste(UICommand command, object[] args)
        {
            base.Paste();
            return true;
        }

        /// <summary>
        /// Each SnapTo handler flips its snap's Enabled flag, which UpdateCommand then reports.
        /// Turning orthogonal snapping on also disables several tools there.
        /// </summary>
        bool SnapToOrthogonal(UICommand command, object[] args)
        {
            snapToOrthogonal.Enabled = !snapToOrthogonal.Enabled;
            return true;
        }

        bool SnapToGrid(UICommand command, object[] args)
        {
            snapToGrid.Enabled = !snapToGrid.Enabled;
            return true;
        }

        bool SnapToPath(UICommand command, object[] args)
        {
            snapToPath.Enabled = !snapToPath.Enabled;
            return true;
        }

        bool SnapToGuidelines(UICommand command, object[] args)
        {
            snapToGuidelines.Enabled = !snapToGuidelines.Enabled;
            return true;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CommandDictionary Commands
        {
            get { return commands; }
        }

        /// <summary>
        /// OnConfigure is raised by Properties with the whole selection and by callout text editing
        /// with that callout only.
        /// </summary>
        public event EventHandler<ConfigureEventArgs> OnConfigure;
        public event EventHandler<MouseEventArgs> RightClick;

        void selectionTool_DoubleClick(object sender, EventArgs args)
        {
            ExecuteCommand("Properties");
        }

        /// <summary>
        /// Cut, copy and delete are enabled only with a selection; paste and properties keep
        /// whatever state they had. The menu opens at the screen cursor position.
        /// </summary>
        void ShowContextMenu()
        {
            if (this.AudioView != null &&
                this.AudioView.Selection != null &&
                this.contextMenuStrip1 != null)
            {
                bool enabled = this.AudioView.Selection.Count > 0;
                this.cutToolStripMenuItem.Enabled = this.copyToolStripMenuItem.Enabled = this.deleteToolStripMenuItem.Enabled = enabled;
                this.contextMenuStrip1.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Any RightClick subscriber replaces the built-in menu entirely and receives the tool as
        /// sender.
        /// </summary>
        void selectionTool_RightClick(object sender, MouseEventArgs args)
        {
            if (RightClick != null)
            {
                RightClick(sender, args);
                return;
            }

            ShowContextMenu();
        }

        /// <summary>
        /// Null whenever View is not an AudioView; most handlers dereference it directly, so they
        /// need an AudioView to be set.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AudioView AudioView
        {
            get
            {
                return View as AudioView;
            }
            set
            {
                base.View = value;
            }
        }

        /// <summary>
        /// Read by LoadDrawing on each call, while the drag-drop handlers kept the value they were
        /// given when Initialize ran.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IProductProvider ProductProvider
        {
            get { return productProvider; }
            set { productProvider = value; }
        }

        /// <summary>
        /// The project's product instances, handed in by the caller: adding or removing one adds or
        /// removes its symbol.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProductInstanceCollection ProductInstances
        {
            get { return productInstances; }
            // Handlers are detached from the old collection before the new one is attached.
            // Swapping collections therefore leaves no subscriptions behind, and setting the same
            // collection again still leaves one subscription per event.
            set
            {
                if (productInstances != null)
                {
                    productInstances.ProductInstanceAdded -= ProductInstances_ProductInstanceAdded;
                    productInstances.ProductInstanceRemoved -= ProductInstances_ProductInstanceRemoved;
                }
                productInstances = value;
                if (productInstances != null)
                {
                    productInstances.ProductInstanceAdded += ProductInstances_ProductInstanceAdded;
                    productInstances.ProductInstanceRemoved += ProductInstances_ProductInstanceRemoved;
                }
            }
        }

        /// <summary>
        /// Both accessors need an AudioView: without one the getter returns null and the setter
        /// ignores the value.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Renvizo.Project.Environment Environment
        {
            get { if (AudioView != null) return AudioView.Environment; return null; }
            set { if (AudioView != null) AudioView.Environment = value; }
        }

        /// <summary>
        /// Optional factory for print documents; GetPrintDocument falls back to a plain
        /// AudioPrintDocument when it is unset or returns null.
        /// </summary>
        public delegate AudioPrintDocument GetPrintDocumentDelegate(AudioViewer viewer, bool isPrintPreview);
        public GetPrintDocumentDelegate GetPrintDocumentHandler { get; set; }

        public bool MonochromePrinting
        {
            get { return monochromePrinting; }
            set
            {
                monochromePrinting = value;
                if (printDocument != null)
                {
                    printDocument.Monochrome = monochromePrinting;
                }
            }
        }

        /// <summary>
        /// Only the fallback document gets the MonochromePrinting flag; a document from the handler
        /// keeps its own.
        /// </summary>
        public AudioPrintDocument GetPrintDocument(bool isPrintPreview)
        {
            AudioPrintDocument printDocument = null;
            if (GetPrintDocumentHandler != null)
            {
                printDocument = GetPrintDocumentHandler(this, isPrintPreview);
            }
            if (printDocument == null)
            {
                printDocument = new AudioPrintDocument(this);
                printDocument.Monochrome = monochromePrinting;
            }
            return printDocument;
        }

        /// <summary>
        /// The first call creates the cached document for printing, not preview, and takes its
        /// Monochrome flag. If the view has no page settings yet, the document's defaults are
        /// cloned into the view and nothing else happens; if it has some, they are cloned into the
        /// document. Later calls copy the view's settings into the document only when
        /// resetPageSettings is true, which PageSetup passes and Print does not.
        /// </summary>
        void InitializePrinting(bool resetPageSettings = false)
        {
            if (this.printDocument == null)
            {
                printDocument = GetPrintDocument(false);
                this.monochromePrinting = printDocument.Monochrome;
                if (this.AudioView.PageSettings == null)
                {
                    // copy saved defaults (user, printer or company)
                    this.AudioView.PageSettings = printDocument.DefaultPageSettings.Clone() as PageSettings;
                    return;
                }
                else
                {
                    resetPageSettings = true;
                }
            }

            if (resetPageSettings && this.AudioView.PageSettings != null)
            {
                // copy saved defaults (user, printer or company)
                printDocument.DefaultPageSettings = this.AudioView.PageSettings.Clone() as PageSettings;
                // The printer settings follow those carried inside the page settings, so the
                // document targets the printer the view last chose.
                printDocument.PrinterSettings = printDocument.DefaultPageSettings.PrinterSettings;
            }
        }

        /// <summary>
        /// Checks for printers and syncs the cached document from the view. It then confirms the
        /// paper size exists on the selected printer and shows the dialog on a clone; only OK
        /// writes back to the view and the document.
        /// </summary>
        protected virtual bool PageSetup(UICommand command, object[] args)
        {
            if (ValidPrinters("Page Setup Error") == false)
            {
                return true;
            }

            InitializePrinting(true);

            // copy initial settings
            PageSettings pageSettings = printDocument.DefaultPageSettings.Clone() as PageSettings;

            try
            {
                PaperSize originalPaperSize = pageSettings.PaperSize;
                int originalRawKind = originalPaperSize.RawKind;

                bool validMatch = false;
                PrinterSettings printerSettings = printDocument.PrinterSettings;

                // search all printer paper sizes for a match
                foreach (PaperSize paperSize in printerSettings.PaperSizes)
                {
                    // A Custom paper matches only a printer size with identical width and height,
                    // which then replaces it so the dialog sees the printer's own entry. Standard
                    // sizes match on RawKind alone and are kept as they are.
                    if (originalRawKind == (int)PaperKind.Custom)
                    {
                        if (paperSize.Width != originalPaperSize.Width || paperSize.Height != originalPaperSize.Height)
                        {
                            continue;
                        }

                        pageSettings.PaperSize = paperSize;
                        validMatch = true;
                        break;
                    }

                    if (paperSize.RawKind == originalRawKind)
                    {
                        validMatch = true;
                        break;
                    }
                }

                if (!validMatch)
                {
                    string customSize = string.Empty;
                    if (originalRawKind == (int)PaperKind.Custom)
                    {
                        // no match found since PaperSize is Custom, so show the actual user-defined PaperSize
                        Renvizo.Drawing.DrawingUnitsConverter converter = new DrawingUnitsConverter() { ShowUnitsSymbol = true };
                        // PaperSize dimensions are in hundredths of an inch, so times 2.54 they
                        // become tenths of a millimetre before being converted for display: 850
                        // becomes 2159.
                        customSize = string.Format("({0} x {1}) ",
                                                  converter.ConvertToString(originalPaperSize.Width * 2.54),
                                                  converter.ConvertToString(originalPaperSize.Height * 2.54)
                                                  );
                    }

                    // Cancelling this warning ends Page Setup without showing the dialog.
                    string message = string.Format("This drawing's specified paper size of '{0}' {1}\nis not support by the {2} printer ({3}).\n\nThe Page Setup options will attempt to match the closest size supported by this printer.\n\nDo you wish to continue?", originalPaperSize.PaperName, customSize, printerSettings.IsDefaultPrinter ? "default" : "selected", printerSettings.PrinterName);
                    if (MessageBox.Show(this, message, "Page Setup", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        return true;
                    }
                }

                // A margin of 100 hundredths of an inch becomes 254 tenths of a millimetre here.
                if (System.Globalization.RegionInfo.CurrentRegion.IsMetric && Type.GetType("Mono.Runtime") == null)
                {
                    // the PageSetupDialog will show metric units hundredths of a millimeter rather than hundredths of an inch
                    // (Mono's dialog takes hundredths of an inch and shows millimetres itself, so there they stay unconverted)
                    pageSettings.Margins = System.Drawing.Printing.PrinterUnitConvert.Convert(pageSettings.Margins, System.Drawing.Printing.PrinterUnit.Display, System.Drawing.Printing.PrinterUnit.TenthsOfAMillimeter);
                }


                // initialize PageSetupDialog with defaults (user, printer or company)
                this.pageSetupDialog1.Document = null;
                // Document is cleared first, so the dialog works from the explicit page and
                // printer settings set next.
                this.pageSetupDialog1.PageSettings = pageSettings;
                this.pageSetupDialog1.PrinterSettings = pageSettings.PrinterSettings;
                this.pageSetupDialog1.EnableMetric = false;	    // we always use PrinterUnit.Display since PageSettings.Margins uses it by default and you lose the margin units otherwise

                try
                {
                    if (this.pageSetupDialog1.ShowDialog(this) == DialogResult.OK)
                    {
                        // The view takes the dialog's PageSettings object itself, while the
                        // document gets clones.
                        pageSettings = this.AudioView.PageSettings = this.pageSetupDialog1.PageSettings;

                        // this is required to fire updated event handler to update PrintDocument (happens only once)
                        printDocument.DefaultPageSettings = pageSettings.Clone() as PageSettings;
                        printDocument.PrinterSettings = this.pageSetupDialog1.PrinterSettings.Clone() as PrinterSettings;

                        // mark the viewer dirty since we can't tell otherwise whether or not something changed in the dialog
                        this.AudioView.Dirty = true;
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, "Unable to show page setup:\n\n" + exc.Message, "Page Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // The dialog is detached from the settings after every run, whether it ended in
                // OK, Cancel or an error.
                this.pageSetupDialog1.Document = null;
                this.pageSetupDialog1.PageSettings = null;
                this.pageSetupDialog1.PrinterSettings = null;
            }
            catch (System.Drawing.Printing.InvalidPrinterException exc)
            {
                MessageBox.Show(this, "Unable to show page setup:\n\n" + exc.Message, "Page Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// Reuses the cached document with its settings as they stand. Margins and the colour flag
        /// are saved before the print dialog and written back after it, onto both the page defaults
        /// and the printer defaults, so picking a printer in the dialog does not change them.
        /// Errors go to a message box, and the cursor is reset on every path.
        /// </summary>
        protected virtual bool Print(UICommand command, object[] args)
        {
            if (ValidPrinters("Print Error") == false)
            {
                return true;
            }

            InitializePrinting();
            Margins margins = printDocument.DefaultPageSettings.Margins.Clone() as Margins;
            bool color = printDocument.DefaultPageSettings.Color;
            PrintDialog printDialog = new PrintDialog() { Document = printDocument };

            try
            {
                if (printDialog.ShowDialog(this) == DialogResult.OK)
                {
                    Cursor = Cursors.WaitCursor;
                    printDocument.PrinterSettings = printDialog.PrinterSettings.Clone() as PrinterSettings;
                    printDocument.DefaultPageSettings.PrinterSettings = printDocument.PrinterSettings;
                    printDocument.DefaultPageSettings.Margins = printDocument.PrinterSettings.DefaultPageSettings.Margins = margins;
                    printDocument.DefaultPageSettings.Color = printDocument.PrinterSettings.DefaultPageSettings.Color = color;

                    printDocument.Print();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "An error occurred trying to print the document:\n\n" + exc.Message, "Printer Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor = Cursors.Default;
            return true;
        }

        /// <summary>
        /// Warns and returns false when no printer is installed. When contextMessage is given, it
        /// goes before the standard text, separated by two carriage returns.
        /// </summary>
        public bool ValidPrinters(string caption, string contextMessage = null)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                String message = "Before you can perform printer-related tasks such as page setup or printing, you need to install a printer.";
                if (String.IsNullOrEmpty(contextMessage) == false)
                {
                    message = contextMessage + "\r\r" + message;
                }
                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a fresh document each time through GetPrintDocument(true) instead of using the
        /// cached one, so preview leaves the settings used by Print and Page Setup alone. The
        /// dialog is maximized, anti-aliases when the viewer's smoothing mode is HighQuality or
        /// AntiAlias, and is disposed after it closes.
        /// </summary>
        protected virtual bool PrintPreview(UICommand command, object[] args)
        {
            if (ValidPrinters("Print Preview Error") == false)
            {
                return true;
            }

            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            AudioPrintDocument printDocument = GetPrintDocument(true);
            if (this.AudioView.PageSettings != null)
            {
                // It starts from the view's page settings and printer, as the printing one does.
                printDocument.DefaultPageSettings = this.AudioView.PageSettings.Clone() as PageSettings;
                printDocument.PrinterSettings = printDocument.DefaultPageSettings.PrinterSettings;
            }
            printPreviewDialog.Document = printDocument;
            printPreviewDialog.DesktopBounds = SystemInformation.WorkingArea;
            printPreviewDialog.StartPosition = FormStartPosition.CenterScreen;
            printPreviewDialog.WindowState = FormWindowState.Maximized;
            printPreviewDialog.UseAntiAlias = this.SmoothingMode == SmoothingMode.HighQuality || this.SmoothingMode == SmoothingMode.AntiAlias;
            
            try
            {
                printPreviewDialog.ShowDialog(this);
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "An error occurred trying to display the document:\n\n" + exc.Message, "Print Preview Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            printPreviewDialog.Dispose();
            return true;
        }

        /// <summary>
        /// Makes sure the view has a symbol for a newly added instance and for its accessories. An
        /// existing top-level symbol for the same instance is reused; otherwise a new one is built.
        /// The root draw collection is passed to AudioView.Changing first, and a false result
        /// abandons the whole addition. Accessories are added even when the main symbol already
        /// existed.
        /// </summary>
        void ProductInstances_ProductInstanceAdded(object sender, ProductInstancesEventArgs e)
        {
            bool found = false;
            foreach (DrawObject drawObject in AudioView.DrawObjects)
            {
                ProductInstanceDrawObjectCollection productInstanceDrawObjectCollection = drawObject as ProductInstanceDrawObjectCollection;
                // Pasted copies have no ProductInstance, so the added instance is the one compared.
                if (productInstanceDrawObjectCollection != null && e.ProductInstance.Equals(productInstanceDrawObjectCollection.ProductInstance))
                {
                    found = true;
                    break;
                }
            }
            ProductInstanceDrawObjectCollection newProductInstanceDrawObject = null;
            if (!found)
            {
                newProductInstanceDrawObject = new ProductInstanceDrawObjectCollection();
                newProductInstanceDrawObject.ProductInstance = e.ProductInstance;
                DrawingView symbol = LoadDrawing(e.ProductInstance.Product);
                if (symbol != null)
                {
                    newProductInstanceDrawObject.SetDrawing(symbol);
                }
                if (symbol != null)
                {
                    // The centre of the client area is mapped to world space, and the new
                    // symbol's centre is moved there.
                    PointF pointF = new PointF(ClientSize.Width / 2, ClientSize.Height / 2);
                    pointF = Utils.TransformPoint(DeviceToWorld, pointF);

                    PointF center = new PointF(newProductInstanceDrawObject.BoundingRectangle.Left + newProductInstanceDrawObject.BoundingRectangle.Width / 2, newProductInstanceDrawObject.BoundingRectangle.Top + newProductInstanceDrawObject.BoundingRectangle.Height / 2);
                    center.X = pointF.X - center.X;
                    center.Y = pointF.Y - center.Y;

                    // The move is truncated to whole grid steps toward zero. With increment 10, a
                    // needed move of 37 gives 30 and -37 gives -30, so the symbol lands near the
                    // centre by a grid-aligned offset.
                    PointF increment = AudioView.Grid.Increment;
                    center.X = ((int)(center.X / increment.X)) * increment.X;
                    center.Y = ((int)(center.Y / increment.Y)) * increment.Y;

                    newProductInstanceDrawObject.Translate(center.X, center.Y);
                }
            }

            // The Changing check on the root collection comes after the symbol is built, so a
            // refusal discards that work and adds nothing.
            SelectionCollection selection = new SelectionCollection();
            selection.Add(AudioView.DrawObjects);
            if (!AudioView.Changing(selection)) return;

            if (newProductInstanceDrawObject != null)
            {
                AudioView.DrawObjects.Add(newProductInstanceDrawObject);
            }

            foreach (ProductInstance accessory in e.ProductInstance.Accessories)
            {
                AddAccessoryDrawObject(accessory);
            }

            AudioView.Changed(selection);
        }

        /// <summary>
        /// Finds the top-level symbol whose instance lists pi among its direct accessories,
        /// compared by reference; returns null when none does.
        /// </summary>
        ProductInstanceDrawObjectCollection FindProductInstanceDrawObjectFromAccessory(ProductInstance pi)
        {
            foreach (DrawObject drawObject in AudioView.DrawObjects)
            {
                ProductInstanceDrawObjectCollection pidoc = drawObject as ProductInstanceDrawObjectCollection;
                if (pidoc != null && pidoc.ProductInstance != null)
                {
                    foreach (ProductInstance tempProductInstance in pidoc.ProductInstance.Accessories)
                    {
                        if (tempProductInstance == pi)
                        {
                            return pidoc;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The accessory's symbol is centred on its parent's symbol and added at top level. The
        /// recursion into the accessory's own accessories runs after that add, so their lookup can
        /// find this new symbol as their parent. With no parent symbol or no drawing, nothing is
        /// added for this accessory, but its accessories are still visited.
        /// </summary>
        protected void AddAccessoryDrawObject(ProductInstance accessory)
        {
            ProductInstanceDrawObjectCollection currentProductInstanceDrawObject = FindProductInstanceDrawObjectFromAccessory(accessory);

            if (currentProductInstanceDrawObject != null)
            {
                // The accessory is centred on its parent.
                PointF currentCenter = new PointF(
                    currentProductInstanceDrawObject.BoundingRectangle.Left + currentProductInstanceDrawObject.BoundingRectangle.Width / 2,
                    currentProductInstanceDrawObject.BoundingRectangle.Top + currentProductInstanceDrawObject.BoundingRectangle.Height / 2);
                DrawingView symbol = LoadDrawing(accessory.Product);
                if (symbol != null)
                {
                    ProductInstanceDrawObjectCollection newProductInstanceDrawObject = new ProductInstanceDrawObjectCollection();
                    newProductInstanceDrawObject.ProductInstance = accessory;
                    newProductInstanceDrawObject.SetDrawing(symbol);
                    PointF newCenter = new PointF(
                        newProductInstanceDrawObject.BoundingRectangle.Left + newProductInstanceDrawObject.BoundingRectangle.Width / 2,
                        newProductInstanceDrawObject.BoundingRectangle.Top + newProductInstanceDrawObject.BoundingRectangle.Height / 2);
                    newCenter.X = currentCenter.X - newCenter.X;
                    newCenter.Y = currentCenter.Y - newCenter.Y;
                    newProductInstanceDrawObject.Translate(newCenter.X, newCenter.Y);

                    AudioView.DrawObjects.Add(newProductInstanceDrawObject);
                }
            }

            foreach (ProductInstance tempProductInstance in accessory.Accessories)
            {
                AddAccessoryDrawObject(tempProductInstance);
            }
        }

        /// <summary>
        /// This method should not be used.
        /// </summary>
        /// <param name="productInstance"></param>
        protected void Remove(ProductInstance productInstance)
        {
            // Gathers each top-level symbol tied to the instance by Equals; nothing happens when
            // none is found or when AudioView.Changing refuses.
            SelectionCollection temp = new SelectionCollection();
            foreach (DrawObject drawObject in AudioView.DrawObjects)
            {
                ProductInstanceDrawObjectCollection productInstanceDrawObjectCollection = drawObject as ProductInstanceDrawObjectCollection;
                if (productInstanceDrawObjectCollection != null && productInstance.Equals(productInstanceDrawObjectCollection.ProductInstance))
                {
                    temp.Add(productInstanceDrawObjectCollection);
                }
            }

            if (temp.Count <= 0) return;
            if (!AudioView.Changing(temp)) return;

            // Inside a transaction (Delete) the removal is recorded with it, so one Undo restores it.
            if (CommandManager.InTransaction)
            {
                CommandManager.Do(new RemoveDrawObjects(this, temp));
            }
            else
            {
                // Outside a transaction the objects are removed straight from DrawObjects, with no
                // command.
                foreach (DrawObject drawObject in temp)
                {
                    AudioView.DrawObjects.Remove(drawObject);
                }
            }
            AudioView.Changed(temp);
        }

        void ProductInstances_ProductInstanceRemoved(object sender, ProductInstancesEventArgs e)
        {
            // Accessories, with their own accessories, are removed before the product itself.
            foreach (ProductInstance accessory in e.ProductInstance.Accessories)
            {
                ProductInstances_ProductInstanceRemoved(sender, new ProductInstancesEventArgs(accessory));
            }
            Remove(e.ProductInstance);
        }

        /// <summary>
        /// Checks for the exact text Enhanced, whereas NewSymbolTextHeightMode treats any stored
        /// value other than Classic as Enhanced.
        /// </summary>
        public bool IsSymbolTextHeightEnhanced()
        {
            return IsSymbolTextHeightValue("Enhanced");
        }

        private bool IsSymbolTextHeightValue(string value)
        {
            // Only an exact match of the "_NewSymbolTextHeightMode" attribute on the root collection
            // counts; a missing view or attribute gives false.
            return (!string.IsNullOrEmpty(value)                                                                // sanity check
                && AudioView != null
                && AudioView.DrawObjects != null
                && AudioView.DrawObjects.ExtraDataCollection != null
                && AudioView.DrawObjects.ExtraDataCollection.Contains("_NewSymbolTextHeightMode") == true      // target attribute exists
                && value.Equals(AudioView.DrawObjects.ExtraDataCollection["_NewSymbolTextHeightMode"].Value as string)     // target attribute value matches expected value
                );
            }

        /// <summary>
        /// Picks a text size conversion mode, with Enhanced symbol text winning over the viewer's
        /// TextRenderingMode. It fetches symbol bytes for the product and the current environment
        /// and tries decoders in turn: a gzip archive for user-defined products whose IsSD72Symbol
        /// is set, then the Sdps01 importer, then LoadDrawing2. With no bytes, null goes on to
        /// OnLoadDrawing.
        /// </summary>
        public DrawingView LoadDrawing(Product product)
        {
            TextSizeConversionMode mode = TextSizeConversionMode.CharacterHeightToEmHeight;

            if (IsSymbolTextHeightEnhanced())
            {
                mode = TextSizeConversionMode.EmHeightToCharacterHeight;
            }
            else if (this.TextRenderingMode == TextSizeConversionMode.Unchanged)
            {
                mode = TextSizeConversionMode.Unchanged;
            }

            DrawingView symbol = null;
            byte[] buffer = productProvider.GetSymbol(product.Guid, Environment.Guid);
            if (buffer != null)
            {
                // Any failure in the archive path is swallowed; symbol stays null, and the
                // importer below gets a try.
                try
                {
                    if (UserDefinedProduct.IsUserDefinedProduct(product.Guid) && UserDefinedProduct.GetUserDefinedProduct(product.Guid).IsSD72Symbol)
                    {
                        using (MemoryStream memoryStream = new MemoryStream(buffer))
                        {
                            using (GZipInputStream gZipInputStream = new GZipInputStream(memoryStream))
                            {
                                ArchiveReader archiveReader = new ArchiveReader(gZipInputStream);
                                symbol = archiveReader.Load() as DrawingView;
                            }
                        }
                    }
                }
                catch
                {
                }
                if (symbol == null)
                {
                    symbol = new DrawingView();
                    try
                    {
                        Renvizo.Sdps01.Import import = new Renvizo.Sdps01.Import(mode);
                        import.LoadFromStream(symbol, new MemoryStream(buffer));

                        // An import that yields no objects counts as a failure, so the fallback
                        // below runs.
                        if (symbol.DrawObjects.Count == 0)
                        {
                            throw new Exception();
                        }

                    }
                    catch (Exception exc)
                    {
                        // LoadDrawing2, when set, is the last decoder; if it is unset or returns
                        // false, the import's exception propagates to the caller.
                        if (LoadDrawing2 == null || !LoadDrawing2(buffer, symbol))
                        {
                            throw exc;
                        }
                    }
                }
                // Layer and colour conversion run on every decoded symbol, whichever decoder
                // produced it.
                ConvertLayers(symbol.DrawObjects);
                ConvertColors(symbol.DrawObjects);
            }

            // give a chance for customer-custom versions of the Audio library to do their thing
            return OnLoadDrawing(product, symbol);
        }

        // virtual methods so customer-specific subclasses can convert the drawing in some custom way, such as adding custom lines
        protected virtual DrawingView OnLoadDrawing(Product product, DrawingView drawing)
        {
            return drawing;
        }

        /// <summary>
        /// When two product symbols connect and exactly one of them is marked switched, the target
        /// symbol's objects in the side-view layers are shifted horizontally to line up with a rack
        /// column on the source. The source's connection points must form a rack enclosure. The
        /// column used is the second qualifying one when the source is switched and the first
        /// otherwise. The shift applied is stored on the target for OnConnectionRemoved.
        /// </summary>
        protected override void OnConnectionAdded(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
        {
            ProductInstanceDrawObjectCollection sourceDrawObjectCollection = null;
            ProductInstanceDrawObjectCollection targetDrawObjectCollection = null;
            if (sourceDrawObject != null)
            {
                sourceDrawObjectCollection = sourceDrawObject.RootDrawObject as ProductInstanceDrawObjectCollection;
            }
            if (targetDrawObject != null)
            {
                targetDrawObjectCollection = targetDrawObject.RootDrawObject as ProductInstanceDrawObjectCollection;
            }
            if (sourceDrawObjectCollection != null && targetDrawObjectCollection != null)
            {
                bool sourceRail = GetSwitchedLayersAttributeValue(sourceDrawObjectCollection);
                bool targetRail = GetSwitchedLayersAttributeValue(targetDrawObjectCollection);

                //We check that when Connecting Rack Enclosure we have differents Rail type
                if (!(sourceRail ^ targetRail))
                    return;

                var moduleEndPoints = AudioViewer.FindModuleTargets(sourceDrawObjectCollection);

                if (!AudioViewer.IsRackEnclosure(moduleEndPoints))
                {
                    return;
                }

                float rootx = 0f, rooty = 0f;
                int count = 0;
                if (sourceRail)
                {
                    if (!AudioViewer.FindRackUPointsForRail(moduleEndPoints, 2, out rootx, out rooty, out count))
                    {
                        return;
                    }
                }
                else if (!AudioViewer.FindRackUPoints(moduleEndPoints, out rootx, out rooty, out count))
                {
                    return;
                }

                // Reading LayerNamesToTranslate here also initializes layerNames and
                // layerDisplayed, which ForceLayersDisplayed and RestoreLayersDisplayed below rely
                // on.
                SelectionCollection translationSelection = new SelectionCollection();
                AddDrawObjectsInLayers(sourceDrawObjectCollection, LayerNamesToTranslate, translationSelection);
                if (!CommandManager.Changing(translationSelection)) return;

                // Both side-view layers are shown while the bounds of the source selection are
                // measured, then returned to their earlier display flags.
                ForceLayersDisplayed(true);

                // Without switching: rootx 100, a source side view spanning 40 to 140 and a target
                // connection point at x 90 give xOffset = 100 - 40 = 60. The shift is then (140 -
                // 90) - 60 = -10, so the target's side view moves 10 to the left.
                float xOffset = 0f;
                float yOffset = 0f;
                if (sourceRail)
                {
                    xOffset = rootx - translationSelection.BoundingRectangle.Right;
                    yOffset = (translationSelection.BoundingRectangle.Left - connection.TargetConnectionPoint.WorldPosition.X) - xOffset;
                }
                else
                {
                    xOffset = rootx - translationSelection.BoundingRectangle.Left;
                    yOffset = (translationSelection.BoundingRectangle.Right - connection.TargetConnectionPoint.WorldPosition.X) - xOffset;
                }

                // Only the value computed as yOffset is used, as a horizontal shift; the vertical
                // part is 0.
                SizeF offset = new SizeF(yOffset, 0);
                RestoreLayersDisplayed();

                translationSelection.Clear();
                AddDrawObjectsInLayers(targetDrawObjectCollection, LayerNamesToTranslate, translationSelection);
                if (!CommandManager.Changing(translationSelection)) return;

                // The move is applied directly to the objects, not through a command, once
                // CommandManager.Changing has accepted the target selection.
                TranslateSelection(translationSelection, offset);
                SetLayerOffsetAttributeValue(targetDrawObjectCollection, offset);
            }
        }

        /// <summary>
        /// Builds the two side-view layer names on first use and records each layer's current
        /// Displayed flag; AudioView.Layers must hold both names by then.
        /// </summary>
        private List<string> LayerNamesToTranslate
        {
            get
            {
                if (layerNames == null)
                {
                    layerNames = new List<string>();
                    layerNames.Add("Side View");
                    layerNames.Add("Side View Clearances");

                    layerDisplayed = new bool[layerNames.Count];
                    int index = 0;
                    foreach (string layerName in layerNames)
                    {
                        layerDisplayed[index++] = AudioView.Layers[layerName].Displayed;
                    }
                }
                return layerNames;
            }
        }

        /// <summary>
        /// Saves each layer's current flag into layerDisplayed before overriding it, so
        /// RestoreLayersDisplayed puts back exactly what this call changed. It needs layerNames
        /// already built by LayerNamesToTranslate.
        /// </summary>
        private void ForceLayersDisplayed(bool state)
        {
            int index = 0;
            foreach (string layerName in layerNames)
            {
                layerDisplayed[index++] = AudioView.Layers[layerName].Displayed;
                AudioView.Layers[layerName].Displayed = state;
            }
        }

        private void RestoreLayersDisplayed()
        {
            int index = 0;
            foreach (string layerName in layerNames)
            {
                AudioView.Layers[layerName].Displayed = layerDisplayed[index++];
            }
        }

        /// <summary>
        /// Collects, depth-first, the objects at any depth whose layer name is in the list.
        /// </summary>
        private void AddDrawObjectsInLayers(DrawObject drawObject, List<string> layerNames, SelectionCollection selection)
        {
            if (drawObject.Layer != null)
            {
                if (layerNames.Contains(drawObject.Layer.Name))
                {
                    selection.Add(drawObject);
                }
            }
            IEnumerable<DrawObject> enumerable = drawObject as IEnumerable<DrawObject>;
            if (enumerable != null)
            {
                foreach (DrawObject subDrawObject in enumerable)
                {
                    AddDrawObjectsInLayers(subDrawObject, layerNames, selection);
                }
            }
        }

        /// <summary>
        /// Every selected object gets the same translation matrix.
        /// </summary>
        private void TranslateSelection(SelectionCollection selection, SizeF offset)
        {
            Matrix2d matrix = new Matrix2d();
            matrix.Translate(offset.Width, offset.Height);
            foreach (DrawObject drawObject in selection)
            {
                TransformObject(drawObject, matrix);
            }
        }

        /// <summary>
        /// Applies the matrix only to leaf objects, appended after their current transform,
        /// recursing through collections.
        /// </summary>
        private void TransformObject(DrawObject drawObject, Matrix2d matrix)
        {
            IEnumerable<DrawObject> enumerable = drawObject as IEnumerable<DrawObject>;
            if (enumerable != null)
            {
                foreach (DrawObject subDrawObject in enumerable)
                {
                    TransformObject(subDrawObject, matrix);
                }
            }
            else
            {
                drawObject.Transform(matrix, MatrixOrder.Append);
            }
        }

        /// <summary>
        /// Writes the X and Y parts as float attributes, updating existing ones or adding them.
        /// </summary>
        private void SetLayerOffsetAttributeValue(DrawObject drawObject, SizeF offset)
        {
            string name = LayerOffsetAttributeNamePrefix + "X";
            if (drawObject.ExtraDataCollection.Contains(name))
            {
                drawObject.ExtraDataCollection[name].Value = offset.Width;
            }
            else
            {
                drawObject.ExtraDataCollection.Add(new Attribute(name, offset.Width));
            }
            name = LayerOffsetAttributeNamePrefix + "Y";
            if (drawObject.ExtraDataCollection.Contains(name))
            {
                drawObject.ExtraDataCollection[name].Value = offset.Height;
            }
            else
            {
                drawObject.ExtraDataCollection.Add(new Attribute(name, offset.Height));
            }
        }

        /// <summary>
        /// Missing attributes read as zero. The stored value is cast to float, which matches what
        /// SetLayerOffsetAttributeValue writes.
        /// </summary>
        private SizeF GetLayerOffsetAttributeValue(DrawObject drawObject)
        {
            string name = LayerOffsetAttributeNamePrefix + "X";
            SizeF offset = SizeF.Empty;
            if (drawObject.ExtraDataCollection.Contains(name))
            {
                offset.Width = (float)drawObject.ExtraDataCollection[name].Value;
            }
            name = LayerOffsetAttributeNamePrefix + "Y";
            if (drawObject.ExtraDataCollection.Contains(name))
            {
                offset.Height = (float)drawObject.ExtraDataCollection[name].Value;
            }
            return offset;
        }

        /// <summary>
        /// Reverses a stored side-view offset on the target symbol, whatever the source was, then
        /// stores an empty offset so a second removal does nothing. A stored shift of -10, for
        /// example, is undone by moving +10.
        /// </summary>
        protected override void OnConnectionRemoved(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
        {
            ProductInstanceDrawObjectCollection sourceDrawObjectCollection = null;
            ProductInstanceDrawObjectCollection targetDrawObjectCollection = null;
            if (sourceDrawObject != null)
            {
                sourceDrawObjectCollection = sourceDrawObject.RootDrawObject as ProductInstanceDrawObjectCollection;
            }
            if (targetDrawObject != null)
            {
                targetDrawObjectCollection = targetDrawObject.RootDrawObject as ProductInstanceDrawObjectCollection;
            }
            if (targetDrawObjectCollection != null)
            {
                SizeF offset = GetLayerOffsetAttributeValue(targetDrawObjectCollection);
                if (!offset.IsEmpty)
                {
                    SelectionCollection translationSelection = new SelectionCollection();
                    AddDrawObjectsInLayers(targetDrawObjectCollection, LayerNamesToTranslate, translationSelection);
                    if (!CommandManager.Changing(translationSelection)) return;

                    offset.Width = -offset.Width;
                    offset.Height = -offset.Height;
                    TranslateSelection(translationSelection, offset);
                    SetLayerOffsetAttributeValue(targetDrawObjectCollection, SizeF.Empty);
                }
            }
        }

        /// <summary>
        /// True only for the exact string Yes; a non-string value or a missing attribute gives
        /// false.
        /// </summary>
        private bool GetSwitchedLayersAttributeValue(DrawObject drawObject)
        {
            return drawObject.ExtraDataCollection.Contains(SwitchedLayersAttributeName) &&
                m_Yes.Equals(drawObject.ExtraDataCollection[SwitchedLayersAttributeName].Value as string);
        }

        /// <summary>
        /// Gathers the positions of all connection points under drawObject, grouped by exact X in
        /// ascending order, with each X's Y values sorted ascending. Points (0, 0), (0, 444.5) and
        /// (100, 0) give {0: [0, 444.5], 100: [0]}.
        /// </summary>
        public static SortedDictionary<float, List<float>> FindModuleTargets(DrawObject drawObject)
        {
            var result = new SortedDictionary<float, List<float>>();
            AddModuleTarget(result, drawObject, new Matrix2d());
            foreach (var entry in result)
            {
                entry.Value.Sort();
            }
            return result;
        }

        /// <summary>
        /// The matrix builds up transforms down the tree; each child gets a clone, so siblings do
        /// not pick up each other's transforms. A Y value within 0.01 of one already stored for the
        /// same X is skipped, while X keys are compared exactly.
        /// </summary>
        private static void AddModuleTarget(SortedDictionary<float, List<float>> targets, DrawObject drawObject, Matrix2d matrix)
        {
            matrix.Multiply(drawObject.GetMatrix());
            IEnumerable<DrawObject> enumerable = drawObject as IEnumerable<DrawObject>;
            if (enumerable != null)
            {
                foreach (DrawObject subDrawObject in enumerable)
                {
                    Matrix2d clone = matrix.Clone();
                    AddModuleTarget(targets, subDrawObject, clone);
                }
            }
            if (drawObject.IsConnectable)
            {
                foreach (ConnectionPoint connectionPoint in drawObject.ConnectionPoints)
                {
                    PointF[] coordinate = new PointF[] { new PointF(connectionPoint.Position.X, connectionPoint.Position.Y) };
                    matrix.TransformPoints(coordinate);
                    PointF point = coordinate[0];
                    if (targets.ContainsKey(point.X))
                    {
                        if (!ContainsFloat(targets[point.X], point.Y)) //There is an issue with floats rounding here!
                        {
                            targets[point.X].Add(point.Y);
                        }
                    }
                    else
                    {
                        List<float> yPoints = new List<float>();
                        yPoints.Add(point.Y);
                        targets.Add(point.X, yPoints);
                    }
                }
            }
        }

        /// <summary>
        /// Two values count as equal within 0.01.
        /// </summary>
        private static bool ContainsFloat(List<float> list, float item)
        {
            foreach (float element in list)
            {
                if (Math.Abs(element - item) < 0.01)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// There is a minimum of 2 alignement (4 rails) in vertical rooring (2 alignement for only 1 rack unit)
        /// </summary>
        public static bool IsRackEnclosure(SortedDictionary<float, List<float>> targets)
        {
            // Needs at least two distinct X columns. It returns true as soon as one column has two
            // consecutive Y values that differ by RackUnit within 0.01. Y values 0, 444.5 and 1000
            // in one column qualify through their first pair.
            if (targets == null || targets.Count < 2)
            {
                return false;
            }

            int nbAligned = 1;
            foreach (var entry in targets)
            {
                nbAligned = 1;

                float previous = float.NaN;
                foreach (var target in entry.Value)
                {
                    if (!float.IsNaN(previous))
                    {
                        if (Math.Abs(Math.Abs(target - previous) - RackUnit) < 0.01)
                        {
                            nbAligned++;
                        }
                    }
                    previous = target;
                }

                if (nbAligned > 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rail 1 selects the first qualifying column.
        /// </summary>
        public static bool FindRackUPoints(SortedDictionary<float, List<float>> targets, out float x, out float y, out int count)
        {
            return FindRackUPointsForRail(targets, 1, out x, out y, out count);
        }

        /// <summary>
        /// For each X column in ascending order, merges the Y values of all columns within 0.01 of
        /// it, sorts them and counts consecutive steps of RackUnit. count starts at 1, so a count
        /// above 1 means at least one step; y becomes the highest Y that ends a step, or the lowest
        /// Y when there is none. Each qualifying column at a new X lowers rail by one, and the
        /// search stops once rail is 1. With rail 2 and qualifying columns at 0 and 100, rail stays
        /// 2 at 0, then drops to 1 at 100 and the loop stops with x 100. If the loop runs out, the
        /// outputs come from the last column examined.
        /// </summary>
        public static bool FindRackUPointsForRail(SortedDictionary<float, List<float>> targets, int rail, out float x, out float y, out int count)
        {
            x = 0f;
            y = 0f;
            count = 1;
            float currentX = float.NaN;
            foreach (var entry in targets)
            {
                count = 1;
                x = entry.Key;
                y = float.NegativeInfinity;

                List<float> yPoints = new List<float>();
                foreach (var findEntry in targets)
                {
                    if (Math.Abs(findEntry.Key - x) < 0.01)
                    {
                        yPoints.AddRange(findEntry.Value);
                    }
                }

                if (yPoints.Count > 1)
                {
                    float previous = float.NaN;
                    yPoints.Sort();
                    foreach (var target in yPoints)
                    {
                        if (!float.IsNaN(previous))
                        {
                            if (Math.Abs(Math.Abs(target - previous) - RackUnit) < 0.01)
                            {
                                count++;
                                y = Math.Max(y, target);
                            }
                        }
                        else
                        {
                            y = target;
                        }
                        previous = target;
                    }
                }

                if (count > 1)
                {
                    if (!float.IsNaN(currentX) && Math.Abs(currentX - x) >= 0.01)
                    {
                        --rail;
                    }
                    if (rail == 1)
                    {
                        break;
                    }
                    currentX = x;
                }
            }

            return count > 1;
        }

        /// <summary>
        /// Accepts either spelling of the module target layer name.
        /// </summary>
        protected bool IsModuleTargetLayer(Layer layer)
        {
            return layer.Name == "Module Targets" || layer.Name == "ModuleTargets";
        }

        /// <summary>
        /// Delete alone runs the viewer's Delete. Shift+Delete climbs the parent chain to the
        /// nearest ICommandTarget and invokes its DeleteProduct command with no arguments, while
        /// Control+Delete does nothing here. Every key is also written to the debug output.
        /// </summary>
        void AudioViewer_KeyDown(object sender, KeyEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Key: " + e.KeyCode.ToString());
            if (e.KeyCode == Keys.Delete && !e.Shift && !e.Control)
            {
                ExecuteCommand("Delete");
            }
            else if (e.KeyCode == Keys.Delete && e.Shift && !e.Control)
            {
                Control parent = Parent;
                while (parent != null && !(parent is ICommandTarget))
                {
                    parent = parent.Parent;
                }
                if (parent is ICommandTarget)
                {
                    (parent as ICommandTarget).Commands.Invoke("DeleteProduct", null);
                }
            }
        }

        /// <summary>
        /// Marking Delete as an input key lets it reach KeyDown instead of being taken during key
        /// preprocessing.
        /// </summary>
        void AudioViewer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("PreviewKey: " + e.KeyCode.ToString());
            if (e.KeyCode == Keys.Delete)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// args[0] is a list of attribute names separated by CRLF. For every Cable anywhere in the
        /// tree, each missing name is added with an empty string value, and existing attributes
        /// keep their values; A\r\n\r\nB adds A and B. The change is made directly, not through a
        /// command, and the handler returns false.
        /// </summary>
        bool UpdateAttributesHandler(UICommand command, object[] args)
        {
            string attributes = args[0] as string;
            AudioViewer.VisitDrawObjectTree(AudioView.DrawObjects, (drawObject) => 
            {
                Cable cable = drawObject as Cable;
                if (cable != null)
                {
                    foreach (string attribute in attributes.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!cable.ExtraDataCollection.Contains(attribute))
                        {
                            cable.ExtraDataCollection.Add(new Renvizo.Attribute { Name = attribute, Value = string.Empty });
                        }
                    }
                }
            } );
            return false;
        }

        /// <summary>
        /// Pastes the clipboard contents onto the current layer, or onto the first layer when none
        /// is current, and does nothing when the view has no layers. It shifts the contents right,
        /// mirrors them if they came from the opposite face, and can drop objects on hidden layers.
        /// Everything is then moved to the target layer, added in one Paste transaction and
        /// selected.
        /// </summary>
        public void PasteToCurrentLayer(bool onlyVisibleLayers)
        {
            Layer targetLayer = View.CurrentLayer;
            if (targetLayer == null)
            {
                if (View.Layers.Count > 0)
                {
                    targetLayer = View.Layers[0];
                }
            }
            if (targetLayer == null) return;

            SelectionCollection temp = ClipboardContents;
            if ((temp != null) && (temp.Count > 0))
            {

                SelectionCollection temporary = new SelectionCollection();
                temporary.Add(View.DrawObjects);
                if (!View.Changing(temporary)) return;

                Matrix2d matrix = new Matrix2d();
                // A grid increment of 5 gives a shift of 50 to the right.
                matrix.Translate(10 * View.Grid.Increment.X, 0);
                temp.Transform(matrix);

                IDataObject clipboardDataObject = Clipboard.GetDataObject();
                if (clipboardDataObject.GetDataPresent(SourceEnvironmentClipboardFormat))
                {
                    string clipboardSource = clipboardDataObject.GetData(SourceEnvironmentClipboardFormat) as string;
                    // A paste from rear to front or from front to rear is flipped with Scale(-1,
                    // 1), which negates each X coordinate (30 becomes -30), reflecting about x 0
                    // rather than about the contents' own centre.
                    if ((clipboardSource == AudioViewer.RearSource && AudioView.Audio.IsFront()) ||
                        (clipboardSource == AudioViewer.FrontSource && AudioView.Audio.IsRear()))
                    {
                        matrix = new Matrix2d();
                        matrix.Scale(-1, 1);
                        temp.Transform(matrix);
                    }
                }

                // Hidden objects are collected first and removed afterwards, so the tree is not
                // changed while it is being visited. Top-level ones leave temp, and nested ones
                // leave their parent collection.
                if (onlyVisibleLayers)
                {
                    List<DrawObject> invisibleDrawObjects = new List<DrawObject>();
                    Viewer.VisitDrawObjectTree(temp, (x) =>
                    {
                        if ((x.Layer != null) && !x.Layer.Displayed)
                        {
                            invisibleDrawObjects.Add(x);
                        }
                    }
                    );
                    foreach (DrawObject invisible in invisibleDrawObjects)
                    {
                        if (temp.Contains(invisible))
                        {
                            temp.Remove(invisible);
                        }
                        else if (invisible.Parent != null)
                        {
                            if (invisible.Parent is DrawObjectCollection)
                            {
                                ((DrawObjectCollection)invisible.Parent).Remove(invisible);
                            }
                        }
                    }
                }

                // Objects at every depth move to the target layer, and pasted symbols lose their
                // ProductInstance, so they stay unlinked from the instance list.
                Viewer.VisitDrawObjectTree(temp, (x) =>
                {
                    x.Layer = targetLayer;
                    if (x is ProductInstanceDrawObjectCollection)
                    {
                        ((ProductInstanceDrawObjectCollection)x).ProductInstance = null;
                    }
                });

                EnsurePasteSelectionIsVisible(temp);

                if (CommandManager != null)
                {
                    TransactionCommand transactor = CommandManager.BeginTransaction("Paste");
                    CommandManager.Do(new Renvizo.Drawing.Design.Commands.AddDrawObjects(this, temp, false));
                    transactor.Commit();
                    View.Selection.DrawObjects = temp;
                }
                View.Changed(temporary);

                // Only top-level objects that are not connectable are handed on for disconnecting
                // and reconnecting moved targets.
                temporary = new SelectionCollection();
                foreach (DrawObject drawObject in temp)
                {
                    if (!drawObject.IsConnectable)
                    {
                        temporary.Add(drawObject);
                    }
                }
                DisconnectMovedTargets(temporary);
                ConnectMovedTargets(temporary);
            }
        }

        /// <summary>
        /// A Boolean view of NewSymbolTextHeightMode: true means Enhanced, and setting false writes
        /// Classic.
        /// </summary>
        public bool IsNewSymbolTextModeEnhanced {
            get
            {
                return NewSymbolTextHeightMode == SymbolTextHeightMode.Enhanced;
            }
            set {
                NewSymbolTextHeightMode = value ? SymbolTextHeightMode.Enhanced : SymbolTextHeightMode.Classic;
            }
        }

        /// <summary>
        /// Stored as the string attribute _NewSymbolTextHeightMode on the root draw collection and
        /// read with Classic as the default; any stored text other than Classic reads as Enhanced.
        /// </summary>
        public SymbolTextHeightMode NewSymbolTextHeightMode
        {
            get
            {
                return AudioViewer.ConvertSymbolTextHeightMode((string)this.GetRootDrawObjectAttribute("_NewSymbolTextHeightMode", "Classic"));
            }
            set
            {
                this.SetRootDrawObjectAttribute("_NewSymbolTextHeightMode", AudioViewer.ConvertSymbolTextHeightMode(value));
            }
        }

        public string NewSymbolTextHeightModeName
        {
            get
            {
                return AudioViewer.ConvertSymbolTextHeightMode(NewSymbolTextHeightMode);
            }
        }

        /// <summary>
        /// Classic and Enhanced convert back and forth exactly; any other string, null included,
        /// maps to Enhanced.
        /// </summary>
        private static SymbolTextHeightMode ConvertSymbolTextHeightMode(string value)
        {
            return value == @"Classic"  ?  SymbolTextHeightMode.Classic  :  SymbolTextHeightMode.Enhanced;
        }

        private static string ConvertSymbolTextHeightMode(SymbolTextHeightMode value)
        {
            return value == SymbolTextHeightMode.Classic  ?  @"Classic"  :  @"Enhanced";
        }

        /// <summary>
        /// With no AudioView the default comes straight back; otherwise the lookup goes to
        /// ExtraData with setDefault passed through as given.
        /// </summary>
        public object GetRootDrawObjectAttribute(string name, object defaultValue, bool setDefault = true)
        {
            object result = defaultValue;
            if (this.AudioView != null)
            {
                result = ExtraData.GetRootDrawObjectAttribute(this.AudioView.DrawObjects, name, defaultValue, setDefault);
            }
            return result;
        }

        /// <summary>
        /// Does nothing when there is no AudioView.
        /// </summary>
        public void SetRootDrawObjectAttribute(string name, object value)
        {
            if (this.AudioView != null)
            {
                ExtraData.SetRootDrawObjectAttribute(this.AudioView.DrawObjects, name, value);
            }
        }
    }
}
