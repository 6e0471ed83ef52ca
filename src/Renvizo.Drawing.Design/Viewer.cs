/*
 * Hosts a DrawingView and its CommandManager and turns control events into drawing operations.
 * Painting renders the view into a cached bitmap through WorldToDevice, draws selection outlines,
 * and then lets the active tool draw on top; mouse events go to the active tool only while a view
 * is set. Points pass through the enabled snaps in list order, drops go to the first handler that
 * accepts the data, and clipboard copy and paste move archived bytes under ClipboardFormat,
 * relinking layers by name before adding through commands. After moves, the connection helpers
 * drop and create connections between points less than 0.5 world units apart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Renvizo.Design;
using Renvizo.Drawing.Design.Commands;
using Renvizo.Serialization;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// A control that shows a drawing view: it paints it through zoom and scroll, hands the
    /// mouse to the active tool, snaps points, and copies and pastes through the clipboard.
    /// </summary>
    public class Viewer : UserControl
    {
        /// <summary>The clipboard format of archived draw objects.</summary>
        public const string ClipboardFormat = "Renvizo.ISerialized";

        /// <summary>Device pixels within which a point hits an object or snaps to a target.</summary>
        public const float PickDistance = 10;

        /// <summary>
        /// The View setter keeps this manager's View the same as the viewer's.
        /// </summary>
        private readonly CommandManager commandManager = new CommandManager();
        /// <summary>
        /// Order matters, because each enabled snap receives the point the one before it produced.
        /// </summary>
        private readonly List<ISnap> snaps = new List<ISnap>();
        /// <summary>
        /// The first handler whose CanDrop accepts the data wins; the constructor adds the
        /// serialized handler, so it comes first unless the list is changed.
        /// </summary>
        private readonly List<IDragDropHandler> dragDropHandlers = new List<IDragDropHandler>();
        private DrawingView view;
        private ITool activeTool;
        /// <summary>
        /// Device pixels per world unit, so at the default of 0.5 an object 100 units wide covers
        /// 50 pixels.
        /// </summary>
        private float zoom = 0.5F;
        /// <summary>
        /// ZoomToRectangle and ZoomAt set this as the world point at the client area's top-left
        /// corner, treating device = (world − origin) × zoom.
        /// </summary>
        private PointF origin;
        /// <summary>
        /// Off-screen bitmap that is reused between paints while the client size stays the same;
        /// resizing, Redraw and Dispose discard it.
        /// </summary>
        private Bitmap buffer;

        public Viewer()
        {
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
            this.AllowDrop = true;
            this.SmoothingMode = SmoothingMode.AntiAlias;
            this.TextRenderingMode = TextSizeConversionMode.CharacterHeightToEmHeight;
            this.TextRenderingScale = 1;
            this.SelectionLimit = 100;
            this.DefaultTextMatrix = new Matrix2d();
            this.DefaultPen = new Pen(Color.Black, 1);
            this.DefaultPenWidth = 1;
            this.DefaultFontColor = Color.Black;
            // DefaultBrushColor is not set here, so it keeps Color's default value.
            this.DefaultDrawingFont = new Font("Arial", 25, GraphicsUnit.Pixel);
            // This is the only handler added by the viewer itself.
            this.dragDropHandlers.Add(new SerializedDragDropHandler());
        }

        /// <summary>
        /// Raised on every assignment to View, with the new value, which may be null.
        /// </summary>
        public event EventHandler<ViewChangedEventArgs> ViewChanged;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DrawingView View
        {
            get { return this.view; }
            set
            {
                if (this.view != null)
                {
                    // The old view's handlers are removed first, so it no longer repaints this
                    // control and a reassigned view is not subscribed twice.
                    this.view.Selection.SelectionChanged -= this.Selection_SelectionChanged;
                    this.view.OnChanged -= this.View_OnChanged;
                }
                this.view = value;
                this.commandManager.View = value;
                if (this.view != null)
                {
                    this.view.Selection.SelectionChanged += this.Selection_SelectionChanged;
                    this.view.OnChanged += this.View_OnChanged;
                }
                this.Invalidate();
                if (this.ViewChanged != null)
                {
                    // Raised after the repaint request, so handlers see the new view already in
                    // place.
                    this.ViewChanged(this, new ViewChangedEventArgs(value));
                }
            }
        }

        [Browsable(false)]
        public CommandManager CommandManager
        {
            get { return this.commandManager; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITool ActiveTool
        {
            get { return this.activeTool; }
            set
            {
                if (this.activeTool != null)
                {
                    // Cancel lets the outgoing tool drop any drag state it holds; it runs even
                    // when the same tool is assigned again.
                    this.activeTool.Cancel(this);
                }
                this.activeTool = value;
                this.Invalidate();
            }
        }

        [Browsable(false)]
        public List<ISnap> Snaps
        {
            get { return this.snaps; }
        }

        [Browsable(false)]
        public List<IDragDropHandler> DragDropHandlers
        {
            get { return this.dragDropHandlers; }
        }

        /// <summary>Gets fresh copies of the draw objects on the clipboard, or null when there are none.</summary>
        [Browsable(false)]
        public SelectionCollection ClipboardContents
        {
            get
            {
                IDataObject dataObject = Clipboard.GetDataObject();
                if (dataObject == null || !dataObject.GetDataPresent(ClipboardFormat))
                {
                    return null;
                }
                // A payload that is not a byte array becomes null through the as cast, and
                // Deserialize returns null for it; each get builds new objects.
                return Deserialize(dataObject.GetData(ClipboardFormat) as byte[]);
            }
        }

        /// <summary>Gets or sets the matrix given to new text.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Matrix2d DefaultTextMatrix { get; set; }

        [Browsable(false)]
        public Matrix2d WorldToDevice
        {
            get
            {
                // A new matrix is built on each get, so callers may change it without affecting
                // the viewer.
                Matrix2d matrix = new Matrix2d();
                matrix.Scale(this.zoom, this.zoom);
                matrix.Translate(-this.origin.X, -this.origin.Y);
                return matrix;
            }
        }

        [Browsable(false)]
        public Matrix2d DeviceToWorld
        {
            get
            {
                Matrix2d matrix = this.WorldToDevice;
                // Invert changes only the fresh instance returned by WorldToDevice.
                matrix.Invert();
                return matrix;
            }
        }

        /// <summary>Gets or sets device pixels per world unit.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float Zoom
        {
            get { return this.zoom; }
            set
            {
                // Origin is left unchanged, so the world point at the top-left corner stays put
                // while everything else scales around it.
                this.zoom = value;
                this.Invalidate();
            }
        }

        [DefaultValue(SmoothingMode.AntiAlias)]
        public SmoothingMode SmoothingMode { get; set; }

        [DefaultValue(TextSizeConversionMode.CharacterHeightToEmHeight)]
        public TextSizeConversionMode TextRenderingMode { get; set; }

        /// <summary>Gets or sets the number of selected objects above which the property grid shows them as one.</summary>
        [DefaultValue(100)]
        public int SelectionLimit { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float TextRenderingScale { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultBrushColor { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font DefaultDrawingFont { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color DefaultFontColor { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Pen DefaultPen { get; set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DefaultPenWidth { get; set; }

        /// <summary>Gets or sets a loader for symbol bytes that the built-in importers could not read.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<byte[], DrawingView, bool> LoadDrawing2 { get; set; }

        /// <summary>Puts the selection, archived, on the clipboard.</summary>
        public void Copy()
        {
            // Without a view or a selection, the clipboard keeps what it held before.
            if (this.View == null || this.View.Selection.Count == 0)
            {
                return;
            }
            DrawObject[] drawObjects = new List<DrawObject>(this.View.Selection).ToArray();
            // The true argument asks Windows Forms to keep the data on the clipboard after the
            // application exits.
            Clipboard.SetDataObject(new DataObject(ClipboardFormat, ArchiveWriter.ToBytes(drawObjects)), true);
        }

        public bool CanPaste()
        {
            // Only checks that the format is present; the bytes are not read.
            return this.View != null && Clipboard.ContainsData(ClipboardFormat);
        }

        /// <summary>Adds the clipboard's objects one grid step down and right, and selects them.</summary>
        public void Paste()
        {
            // The clipboard is read each time, giving new objects that are not shared with earlier
            // pastes.
            SelectionCollection pasted = this.ClipboardContents;
            if (this.View == null || pasted == null || pasted.Count == 0)
            {
                return;
            }
            Matrix2d matrix = new Matrix2d();
            // With a grid increment of (10,10), the pasted objects land 10 units right and 10
            // units down from where they were copied.
            matrix.Translate(this.View.Grid.Increment.X, this.View.Grid.Increment.Y);
            pasted.Transform(matrix);
            // Layers are relinked before the visibility check and the command, so the added
            // objects refer to this view's layers.
            this.ConvertLayers(pasted);
            // Moves the objects to the centre of the visible area only when, after the offset,
            // they do not overlap it at all.
            this.EnsurePasteSelectionIsVisible(pasted);
            this.CommandManager.Do(new AddDrawObjects(this, pasted, true));
        }

        /// <summary>Adds countX by countY copies of the clipboard's objects, offset by whole steps.</summary>
        public void PasteArray(float offsetX, float offsetY, int countX, int countY)
        {
            // CanPaste also covers a null View.
            if (this.View == null || !this.CanPaste())
            {
                return;
            }
            SelectionCollection all = new SelectionCollection();
            // Copy (x, y) is offset by (x × offsetX, y × offsetY): offsets 50 and 20 with counts 3
            // and 2 give six copies at (0,0), (0,20), (50,0), (50,20), (100,0) and (100,20). Copy
            // (0,0) has no grid offset, unlike Paste. A count of zero or less skips the loops, and
            // an empty collection goes to the command.
            for (int x = 0; x < countX; x++)
            {
                for (int y = 0; y < countY; y++)
                {
                    // Each copy is deserialized on its own, so every copy is a separate set of
                    // objects.
                    SelectionCollection copy = this.ClipboardContents;
                    Matrix2d matrix = new Matrix2d();
                    matrix.Translate(x * offsetX, y * offsetY);
                    copy.Transform(matrix);
                    this.ConvertLayers(copy);
                    all.AddRange(copy);
                }
            }
            this.CommandManager.Do(new AddDrawObjects(this, all, true));
        }

        /// <summary>Fits the whole displayed drawing in the control.</summary>
        public void ZoomToDocument()
        {
            // Without a view, the bounds start empty and fall to the fallback below.
            RectangleF bounds = this.View == null ? RectangleF.Empty : GetDisplayedBounds(this.View.DrawObjects);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                // Empty or flat bounds become a 2000 by 2000 box from their position: a horizontal
                // line from (0,5) to (100,5) gives (-1000,-995,2000,2000).
                bounds = new RectangleF(bounds.X - 1000, bounds.Y - 1000, 2000, 2000);
            }
            // Inflate grows each side by 5%, so a 2000-unit width becomes 2200.
            bounds.Inflate(bounds.Width * 0.05F, bounds.Height * 0.05F);
            this.ZoomToRectangle(bounds);
        }

        /// <summary>Fits a world rectangle in the control and keeps it as the view's last zoom.</summary>
        public void ZoomToRectangle(RectangleF rectangle)
        {
            // A rectangle with no area is ignored, which leaves the zoom and LastZoomSettings as
            // they were.
            if (rectangle.Width <= 0 || rectangle.Height <= 0)
            {
                return;
            }
            Size size = this.ClientSize;
            // The smaller ratio makes the whole rectangle fit: a client of 800 by 600 and a
            // rectangle of 400 by 100 give min(2, 6) = 2. Max(1, …) keeps the zoom positive when
            // the client has no size.
            this.zoom = Math.Min(Math.Max(1, size.Width) / rectangle.Width, Math.Max(1, size.Height) / rectangle.Height);
            // Puts the rectangle's centre at the client centre: the rectangle (0,0,400,100) at
            // zoom 2 in an 800 by 600 client gives origin (0,-100).
            this.origin = new PointF(
                rectangle.Left + rectangle.Width / 2 - size.Width / 2F / this.zoom,
                rectangle.Top + rectangle.Height / 2 - size.Height / 2F / this.zoom);
            if (this.View != null)
            {
                this.View.LastZoomSettings = rectangle;
            }
            this.Invalidate();
        }

        /// <summary>Zooms by a factor, keeping the world point under a device point in place.</summary>
        public void ZoomAt(Point devicePoint, float factor)
        {
            // The world point under the cursor is taken before the zoom changes.
            PointF world = Utils.TransformPoint(this.DeviceToWorld, devicePoint);
            this.zoom *= factor;
            // Solves the origin so that the same world point maps back to devicePoint: at zoom 1
            // with origin 0, device (100,50) doubled gives zoom 2 and origin (50,25), and (100 −
            // 50) × 2 = 100.
            this.origin = new PointF(world.X - devicePoint.X / this.zoom, world.Y - devicePoint.Y / this.zoom);
            this.Invalidate();
        }

        public void Redraw()
        {
            // Forces OnPaint to allocate a new bitmap.
            this.DestroyBuffers();
            this.Invalidate();
        }

        /// <summary>Repaints a device rectangle.</summary>
        public void Invalidate(RectangleF rectangle)
        {
            // An empty rectangle repaints the whole control.
            if (rectangle.IsEmpty)
            {
                this.Invalidate();
                return;
            }
            // Rectangle.Round rounds each coordinate to the nearest integer.
            base.Invalidate(Rectangle.Round(rectangle));
        }

        /// <summary>The device rectangle covering the selection and its marks.</summary>
        public RectangleF GetInvalidationRectangle(SelectionCollection selection)
        {
            // Converts the selection's world bounds to device pixels.
            RectangleF device = Utils.TransformRectangle(this.WorldToDevice, selection.BoundingRectangle);
            // The 10-pixel margin on each side covers the selection outline that OnPaint draws 2
            // pixels outside each object, and tool marks near the edges.
            device.Inflate(PickDistance, PickDistance);
            return device;
        }

        /// <summary>The top object under a world point on a shown layer, unlocked unless includeLocked.</summary>
        public DrawObject HitTest(PointF point, bool includeLocked)
        {
            if (this.View == null)
            {
                return null;
            }
            List<DrawObject> children = this.View.DrawObjects.Children;
            // Scans Children from the end and returns the first match, so the object latest in the
            // list wins; only top-level children are tested and returned.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Layer layer = children[i].Layer;
                // An object with no layer always counts; the tolerance is PickDistance in world
                // units, which is 20 at zoom 0.5 and so 10 pixels on screen.
                if ((layer == null || (layer.Displayed && (includeLocked || !layer.Locked))) && children[i].HitTest(point, PickDistance / this.zoom))
                {
                    return children[i];
                }
            }
            return null;
        }

        /// <summary>Passes a point through the enabled snaps in order.</summary>
        public PointF SnapPoint(DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref DrawObject connectorDrawObject)
        {
            // With no enabled snaps, the point comes back unchanged.
            PointF snappedPoint = currentPoint;
            foreach (ISnap snap in this.snaps)
            {
                if (snap.Enabled)
                {
                    // Each snap gets the running result as both currentPoint and snappedPoint,
                    // while originalPoint stays the same for all; connectorDrawObject passes
                    // through, so a later snap can overwrite what an earlier one set.
                    snap.Snap(this, movingDrawObject, handleNumber, originalPoint, snappedPoint, ref snappedPoint, ref connectorDrawObject);
                }
            }
            return snappedPoint;
        }

        public static void VisitDrawObjectTree(IEnumerable<DrawObject> drawObjects, Action<DrawObject> visitor)
        {
            // The sequence is copied to a list first so the visitor may change the collection
            // without breaking the enumeration. Parents are visited before their children, depth
            // first.
            foreach (DrawObject drawObject in new List<DrawObject>(drawObjects))
            {
                visitor(drawObject);
                IEnumerable<DrawObject> children = drawObject as IEnumerable<DrawObject>;
                if (children != null)
                {
                    VisitDrawObjectTree(children, visitor);
                }
            }
        }

        /// <summary>The world bounds of what is drawn: objects on hidden layers do not count.</summary>
        internal static RectangleF GetDisplayedBounds(IEnumerable<DrawObject> drawObjects)
        {
            // Starts from RectangleF.Empty and unions in each displayed object.
            RectangleF bounds = RectangleF.Empty;
            foreach (DrawObject drawObject in drawObjects)
            {
                // A hidden layer on a group excludes all of its children, whatever layers they are
                // on.
                if (drawObject.Layer == null || drawObject.Layer.Displayed)
                {
                    IEnumerable<DrawObject> children = drawObject as IEnumerable<DrawObject>;
                    // A group's bounds come from its displayed children rather than from its own
                    // BoundingRectangle.
                    bounds = Utils.Union(bounds, children == null ? drawObject.BoundingRectangle : GetDisplayedBounds(children));
                }
            }
            return bounds;
        }

        /// <summary>Reads draw objects archived by Copy.</summary>
        public static SelectionCollection Deserialize(byte[] data)
        {
            // Null data gives a null result rather than an empty collection.
            if (data == null)
            {
                return null;
            }
            SelectionCollection selection = new SelectionCollection();
            // The archive must load as a DrawObject array, or the cast throws
            // InvalidCastException.
            selection.AddRange((DrawObject[])new ArchiveReader(new MemoryStream(data)).Load());
            return selection;
        }

        protected void DestroyBuffers()
        {
            if (this.buffer != null)
            {
                this.buffer.Dispose();
                // Nulling the field makes any later call do nothing and tells OnPaint to allocate
                // again.
                this.buffer = null;
            }
        }

        /// <summary>Points loaded objects at the view's layers of the same names, adding missing ones.</summary>
        protected void ConvertLayers(DrawObjectCollection drawObjects)
        {
            // The cast selects the private overload; without it, overload resolution would pick
            // this method again and it would recurse without end.
            this.ConvertLayers((IEnumerable<DrawObject>)drawObjects);
        }

        private void ConvertLayers(IEnumerable<DrawObject> drawObjects)
        {
            if (this.View == null)
            {
                return;
            }
            VisitDrawObjectTree(drawObjects, drawObject =>
            {
                if (drawObject.Layer != null)
                {
                    // Layers are matched by name; the indexer returns null when the name is
                    // missing.
                    Layer layer = this.View.Layers[drawObject.Layer.Name];
                    if (layer == null)
                    {
                        // A missing layer is created with the loaded layer's Displayed and Locked
                        // flags; an existing layer keeps its own flags, which then apply to the
                        // pasted objects.
                        layer = this.View.Layers.Add(new Layer(drawObject.Layer.Name) { Displayed = drawObject.Layer.Displayed, Locked = drawObject.Layer.Locked });
                    }
                    // The object is pointed at the view's layer in every case, so the loaded layer
                    // object is not kept.
                    drawObject.Layer = layer;
                }
            });
        }

        /// <summary>Gives loaded objects whose colours are unset the viewer's default colours.</summary>
        protected void ConvertColors(DrawObjectCollection drawObjects)
        {
            VisitDrawObjectTree(drawObjects, drawObject =>
            {
                if (drawObject.PenColor.IsEmpty)
                {
                    // Text gets DefaultFontColor and other objects get DefaultPen's colour; only
                    // PenColor is changed.
                    drawObject.PenColor = drawObject is TextDrawObject ? this.DefaultFontColor : this.DefaultPen.Color;
                }
            });
        }

        /// <summary>Moves pasted objects that lie outside the visible area to its centre.</summary>
        protected void EnsurePasteSelectionIsVisible(SelectionCollection selection)
        {
            // Maps the client rectangle through DeviceToWorld to get the visible area in world
            // units.
            RectangleF visible = Utils.TransformRectangle(this.DeviceToWorld, new RectangleF(PointF.Empty, this.ClientSize));
            RectangleF bounds = selection.BoundingRectangle;
            // Objects that overlap the visible area even partly are left where they are, and so is
            // everything when the control has no size.
            if (visible.Width > 0 && visible.Height > 0 && !visible.IntersectsWith(bounds))
            {
                Matrix2d matrix = new Matrix2d();
                // Shifts the bounds' centre onto the visible centre: bounds centred at (5000,5000)
                // with a visible centre of (200,150) move by (-4800,-4850).
                matrix.Translate(visible.Left + visible.Width / 2 - (bounds.Left + bounds.Width / 2), visible.Top + visible.Height / 2 - (bounds.Top + bounds.Height / 2));
                selection.Transform(matrix);
            }
        }

        /// <summary>Ends the connections of moved objects whose points no longer meet.</summary>
        protected internal void DisconnectMovedTargets(SelectionCollection selection)
        {
            if (this.View == null)
            {
                return;
            }
            // Flattening includes nested objects, so connections on the points of a group's
            // children count as moved.
            HashSet<DrawObject> moved = Flatten(selection);
            // The loop runs over a copy because Remove changes View.Connections.
            foreach (Connection connection in new List<Connection>(this.View.Connections))
            {
                // A connection is removed only when at least one end's owner moved and its two
                // points are now 0.5 units or more apart; when both ends moved together and still
                // meet, the connection stays.
                if ((moved.Contains(connection.SourceConnectionPoint.Owner) || moved.Contains(connection.TargetConnectionPoint.Owner)) &&
                    !Meet(connection.SourceConnectionPoint, connection.TargetConnectionPoint))
                {
                    this.View.Connections.Remove(connection);
                    this.OnConnectionRemoved(connection.SourceConnectionPoint.Owner, connection.TargetConnectionPoint.Owner, connection);
                }
            }
        }

        /// <summary>
        /// Joins moved objects' connection points that now meet another object's point: the other
        /// object's point is the source, the moved one's the target; a pair of objects joins once.
        /// </summary>
        protected internal void ConnectMovedTargets(SelectionCollection selection)
        {
            if (this.View == null)
            {
                return;
            }
            HashSet<DrawObject> moved = Flatten(selection);
            // Possible sources are the points of every object in the tree that is not in the moved
            // set, including children of unmoved groups.
            List<ConnectionPoint> sources = new List<ConnectionPoint>();
            VisitDrawObjectTree(this.View.DrawObjects, drawObject =>
            {
                if (!moved.Contains(drawObject))
                {
                    sources.AddRange(drawObject.ConnectionPoints);
                }
            });
            // HashSet enumeration order is unspecified, so which moved point is joined first is
            // unspecified too.
            foreach (DrawObject drawObject in moved)
            {
                foreach (ConnectionPoint target in drawObject.ConnectionPoints)
                {
                    // Find takes the first meeting point in tree-visit order whose roots are not
                    // joined yet; because each new connection is added before the next target is
                    // checked, a second point between the same two root objects is skipped.
                    ConnectionPoint source = sources.Find(candidate => Meet(target, candidate) && !this.IsConnected(target, candidate));
                    if (source != null)
                    {
                        Connection connection = new Connection(source, target);
                        this.View.Connections.Add(connection);
                        this.OnConnectionAdded(source.Owner, target.Owner, connection);
                    }
                }
            }
        }

        /// <summary>
        /// Called after the connection is in View.Connections.
        /// </summary>
        protected virtual void OnConnectionAdded(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
        {
        }

        /// <summary>
        /// Called after the connection has left View.Connections.
        /// </summary>
        protected virtual void OnConnectionRemoved(DrawObject sourceDrawObject, DrawObject targetDrawObject, Connection connection)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size size = this.ClientSize;
            // A Bitmap cannot be created with a zero width or height, so a minimised or empty
            // control paints nothing.
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            // The bitmap is kept while the size matches and replaced when it differs.
            if (this.buffer == null || this.buffer.Size != size)
            {
                this.DestroyBuffers();
                this.buffer = new Bitmap(size.Width, size.Height);
            }
            using (Graphics graphics = Graphics.FromImage(this.buffer))
            {
                // The whole buffer is redrawn on every paint; an invalidated rectangle only limits
                // what reaches the screen, because e.Graphics is clipped to it.
                graphics.Clear(this.BackColor);
                graphics.SmoothingMode = this.SmoothingMode;
                if (this.View != null)
                {
                    Matrix2d worldToDevice = this.WorldToDevice;
                    this.View.DrawObjects.Draw(graphics, worldToDevice, false);
                    using (Pen pen = new Pen(Color.RoyalBlue) { DashStyle = DashStyle.Dash })
                    {
                        foreach (DrawObject drawObject in this.View.Selection)
                        {
                            RectangleF device = Utils.TransformRectangle(worldToDevice, drawObject.BoundingRectangle);
                            // The dashed outline sits 2 pixels outside each selected object's
                            // device bounds.
                            graphics.DrawRectangle(pen, device.X - 2, device.Y - 2, device.Width + 4, device.Height + 4);
                        }
                    }
                }
                // The tool paints last, over the drawing and the outlines, and it is called even
                // when there is no view.
                if (this.activeTool != null)
                {
                    this.activeTool.Paint(this, graphics);
                }
            }
            // Copies the finished bitmap in one step at the client origin.
            e.Graphics.DrawImageUnscaled(this.buffer, 0, 0);
        }

        protected override void OnResize(EventArgs e)
        {
            // The bitmap is discarded so the next paint allocates one at the new size.
            this.DestroyBuffers();
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus on a press sends later keyboard input to the viewer.
            this.Focus();
            // Tools are never called without a View, so tool code reads viewer.View without
            // checking it.
            if (this.activeTool != null && this.View != null)
            {
                this.activeTool.MouseDown(this, e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.activeTool != null && this.View != null)
            {
                this.activeTool.MouseMove(this, e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.activeTool != null && this.View != null)
            {
                this.activeTool.MouseUp(this, e);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (this.activeTool != null && this.View != null)
            {
                this.activeTool.MouseDoubleClick(this, e);
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Shows a copy cursor only when some handler accepts the data; with None, Windows
            // Forms does not deliver the drop.
            e.Effect = this.FindDragDropHandler(e.Data) != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            IDragDropHandler handler = this.FindDragDropHandler(e.Data);
            if (handler != null)
            {
                // e.X and e.Y are screen coordinates, so they go through PointToClient and then
                // DeviceToWorld to give the world drop point.
                handler.Drop(this, e.Data, Utils.TransformPoint(this.DeviceToWorld, this.PointToClient(new Point(e.X, e.Y))));
            }
        }

        private IDragDropHandler FindDragDropHandler(IDataObject data)
        {
            // Without a view there is no handler, so drags are refused.
            return this.View == null ? null : this.dragDropHandlers.Find(handler => handler.CanDrop(data));
        }

        /// <summary>Whether the objects (below the root) of two points are joined already.</summary>
        private bool IsConnected(ConnectionPoint first, ConnectionPoint second)
        {
            // Either direction counts, and owners are compared by root, so a connection between
            // any parts of the same two groups matches.
            return this.View.Connections.Exists(connection =>
                (SameRoot(connection.SourceConnectionPoint, first) && SameRoot(connection.TargetConnectionPoint, second)) ||
                (SameRoot(connection.SourceConnectionPoint, second) && SameRoot(connection.TargetConnectionPoint, first)));
        }

        private static bool SameRoot(ConnectionPoint first, ConnectionPoint second)
        {
            // Compares the two RootDrawObject values with ==.
            return first.Owner.RootDrawObject == second.Owner.RootDrawObject;
        }

        private static bool Meet(ConnectionPoint first, ConnectionPoint second)
        {
            // Points meet when they are less than 0.5 world units apart: 0.4 meets, 0.5 does not.
            return Utils.Distance(first.WorldPosition, second.WorldPosition) < 0.5F;
        }

        private static HashSet<DrawObject> Flatten(IEnumerable<DrawObject> drawObjects)
        {
            HashSet<DrawObject> all = new HashSet<DrawObject>();
            // Each object and all its descendants are added once; duplicates collapse in the set.
            VisitDrawObjectTree(drawObjects, drawObject => all.Add(drawObject));
            return all;
        }

        private void Selection_SelectionChanged(object sender, EventArgs e)
        {
            // Any change to the selection repaints the whole control, so the selection outlines
            // follow it.
            this.Invalidate();
        }

        private void View_OnChanged(object sender, ChangedEventArgs e)
        {
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The bitmap is disposed only on the disposing path.
                this.DestroyBuffers();
            }
            base.Dispose(disposing);
        }

        public class ViewChangedEventArgs : EventArgs
        {
            public ViewChangedEventArgs(DrawingView view)
            {
                // Holds the view that was just assigned, which may be null.
                this.View = view;
            }

            public DrawingView View { get; private set; }
        }
    }
}
