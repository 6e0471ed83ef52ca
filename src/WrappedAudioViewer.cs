using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Globalization;

using Renvizo.Audio;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Design;

namespace Renvizo.Audio.Design
{
	/// <summary>Wrapped drawing document for exposing via analogous property grid controls.</summary>
	public class WrappedAudioViewer
	{
		/// <summary>
		/// Sub-wrappers are created lazily on first read and then reused, so the property grid
		/// keeps editing the same wrapper instance across refreshes.
		/// </summary>
		private WrappedDisplayUnits displayUnits;
		private WrappedGrid grid;
		private WrappedPen wrappedPen;
		private WrappedFont wrappedFont;

		/// <summary>Initializes a new instance of the WrappedAudioViewer class.</summary>
		/// <param name="audioViewer">Audio viewer to be wrapped for the property grid.</param>
		public WrappedAudioViewer(AudioViewer audioViewer)
		{
			if (audioViewer == null)
			{
				throw new ArgumentNullException("audioViewer");
			}
			this.OriginalObject = audioViewer;
		}

		/// <summary>Gets the original audio viewer being wrapped.</summary>
		[Browsable(false)]
		public AudioViewer OriginalObject { get; private set; }

		/// <summary>Gets or sets the current layer used by this drawing document.</summary>
		[DisplayName("Current Layer")]
		[Category("Appearance")]
		[Description("The current drawing layer.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[TypeConverter(typeof(LayerConverter))]
		[Editor(typeof(LayersPropertyGridEditor), typeof(UITypeEditor))]
		public Layer CurrentLayer
		{
			// Returns null when there is no viewer or view, so the grid shows an empty value
			// instead of throwing.
			get { return this.OriginalObject != null && this.OriginalObject.AudioView != null ? this.OriginalObject.AudioView.CurrentLayer : null; }
			set
			{
				// Writes are silently dropped when there is no view to receive them.
				if (this.OriginalObject != null && this.OriginalObject.AudioView != null)
				{
					this.OriginalObject.AudioView.CurrentLayer = value;
				}
			}
		}

		/// <summary>Gets the collection of layers contained in this drawing document.</summary>
		[DisplayName("Layers")]
		[Category("Appearance")]
		[Description("The collection of layers in the drawing.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor(typeof(LayersEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(LayerCollectionConverter))]
		public LayerCollection Layers
		{
			get { return this.OriginalObject != null && this.OriginalObject.AudioView != null ? this.OriginalObject.AudioView.Layers : null; }
		}

		/// <summary>Gets or sets the name of this drawing.</summary>
		[DisplayName("(Name)")]
		[Category("Appearance")]
		[Description("The name of the drawing.")]
		public string Title
		{
			get { return this.OriginalObject != null && this.OriginalObject.AudioView != null ? this.OriginalObject.AudioView.Title : null; }
			set
			{
				if (this.OriginalObject != null && this.OriginalObject.AudioView != null)
				{
					this.OriginalObject.AudioView.Title = value;
				}
			}
		}

		/// <summary>Gets or sets the drawing units and display precision.</summary>
		[DisplayName("Drawing Units")]
		[Category("Appearance")]
		[Description("The units of measure.")]
		[TypeConverter(typeof(WrappedObjectConverter<WrappedDisplayUnits>))]
		public WrappedDisplayUnits DisplayUnits
		{
			get
			{
				// Created only once a view exists; until then the getter keeps returning null and
				// retries on the next read.
				if (this.displayUnits == null && this.OriginalObject != null && this.OriginalObject.AudioView != null)
				{
					this.displayUnits = new WrappedDisplayUnits(this.OriginalObject);
				}
				return this.displayUnits;
			}
			set
			{
				this.displayUnits = value;
			}
		}

		/// <summary>Wrapper for displaying DrawingView.DisplayUnits and DrawingView.DisplayPrecision.</summary>
		public class WrappedDisplayUnits : WrappedObject
		{
			private AudioViewer viewer;

			/// <summary>Initializes a new instance of the WrappedDisplayUnits class.</summary>
			/// <param name="viewer">Viewer with the DrawingView to adjust.</param>
			public WrappedDisplayUnits(AudioViewer viewer)
			{
				if (viewer == null)
				{
					throw new System.ArgumentNullException("viewer");
				}
				this.viewer = viewer;
			}

			/// <summary>Gets or sets the display units of the drawing view.</summary>
			[DisplayName("Units")]
			[Description("Units of measure.")]
			[SuppressPropertyValueChangedCommand(true)]
			public DrawingUnits DisplayUnits
			{
				// Reports DrawingUnits.Unknown when the viewer has no view.
				get { return this.viewer.View != null ? this.viewer.View.DisplayUnits : DrawingUnits.Unknown; }
				set
				{
					// Routed through ChangeDisplayUnits with the current precision so units and
					// precision always change together; an unchanged value is skipped to avoid a
					// redundant change.
					if (this.viewer.View != null && this.viewer.View.DisplayUnits != value)
					{
						// The attribute above keeps the grid from issuing its own property-changed
						// command, since ChangeDisplayUnits applies the change itself.
						this.viewer.ChangeDisplayUnits(value, this.viewer.View.DisplayPrecision);
					}
				}
			}

			/// <summary>Gets or sets the significant decimal places displayed by the drawing view.</summary>
			[DisplayName("Precision")]
			[Description("The number of decimal places displayed.")]
			[SuppressPropertyValueChangedCommand(true)]
			public int DisplayPrecision
			{
				get { return this.viewer.View != null ? this.viewer.View.DisplayPrecision : 0; }
				set
				{
					if (this.viewer.View != null && this.viewer.View.DisplayPrecision != value)
					{
						// Precision is applied together with the current units through the same
						// call used by the units setter.
						this.viewer.ChangeDisplayUnits(this.viewer.View.DisplayUnits, value);
					}
				}
			}

			/// <summary>Returns a textual representation of the WrappedDisplayUnits.</summary>
			/// <param name="culture">Specific culture or null for current culture.</param>
			/// <returns>A textual representation of the WrappedDisplayUnits.</returns>
			/// <remarks>Units: {units}, Precision: {precision}.</remarks>
			public override string ToString(CultureInfo culture)
			{
				// For example, this yields "Units: Millimeters, Precision: 2" when the view
				// reports those values.
				return string.Format(culture, "Units: {0}, Precision: {1}", this.DisplayUnits.ToString(), this.DisplayPrecision);
			}
		}

		/// <summary>Gets or sets the document/view grid settings.</summary>
		[DisplayName("Grid")]
		[Category("Appearance")]
		[Description("The Grid settings.")]
		[TypeConverter(typeof(WrappedObjectConverter<WrappedGrid>))]
		public WrappedGrid Grid
		{
			get
			{
				if (this.grid == null && this.OriginalObject != null && this.OriginalObject.AudioView != null)
				{
					this.grid = new WrappedGrid(this.OriginalObject);
				}
				return this.grid;
			}
			set
			{
				this.grid = value;
			}
		}

		/// <summary>Wrapper for displaying Grid.Increment and Grid.NumberOfSnaps.</summary>
		public class WrappedGrid : WrappedObject
		{
			private AudioViewer viewer;
			private WrappedPointF increment;
			private WrappedNumberPointF numberSnaps;

			/// <summary>Initializes a new instance of the WrappedGrid class.</summary>
			/// <param name="viewer">Viewer with the DrawingView to adjust.</param>
			public WrappedGrid(AudioViewer viewer)
			{
				if (viewer == null)
				{
					throw new System.ArgumentNullException("viewer");
				}
				this.viewer = viewer;
			}

			/// <summary>Gets or sets the X and Y grid size.</summary>
			[DisplayName("Size")]
			[Description("Grid Size.")]
			[TypeConverter(typeof(WrappedObjectConverter<WrappedPointF>))]
			[RefreshProperties(RefreshProperties.All)]
			public WrappedPointF Increment
			{
				get
				{
					// The cached wrapper is re-synced from the live grid on every read, so changes
					// made outside the property grid show up here.
					if (this.increment != null)
					{
						this.increment.OriginalPoint = this.viewer.View.Grid.Increment;
					}
					else if (this.increment == null)
					{
						// The callback pushes edits to X or Y back to the view's grid.
						this.increment = new WrappedPointF(this.viewer.View.Grid.Increment, new WrappedPointF.OnPointChanged(this.OnIncrementChanged));
					}
					return this.increment;
				}
				set
				{
					this.increment = value;
					if (this.increment != null)
					{
						// Assigning a whole wrapper applies its point immediately, just as editing
						// one of its members does.
						this.OnIncrementChanged();
					}
				}
			}
			private void OnIncrementChanged()
			{
				// This goes through the command manager, so the change can be undone; it is
				// skipped when the value already matches.
				if (this.viewer.View != null && this.viewer.View.Grid.Increment != this.increment.OriginalPoint)
				{
					// The property is set by name, so "Increment" must match the member on the
					// grid object.
					this.viewer.CommandManager.Do(new ObjectCommand("Set Grid Increment", this.viewer.View.Grid, "Increment", this.increment.OriginalPoint));
				}
			}

			/// <summary>Gets or sets the X and Y number of snaps per Grid.Increment.</summary>
			[DisplayName("Number of Snaps")]
			[Description("The number of snaps per Grid Increment.")]
			[TypeConverter(typeof(WrappedObjectConverter<WrappedNumberPointF>))]
			[RefreshProperties(RefreshProperties.All)]
			public WrappedNumberPointF NumberOfSnaps
			{
				get
				{
					if (this.numberSnaps != null)
					{
						this.numberSnaps.OriginalPoint = this.viewer.View.Grid.NumberOfSnaps;
					}
					else if (this.numberSnaps == null)
					{
						this.numberSnaps = new WrappedNumberPointF(this.viewer.View.Grid.NumberOfSnaps, new WrappedNumberPointF.OnPointChanged(this.OnNumberSnapsChanged));
					}
					return this.numberSnaps;
				}
				set
				{
					this.numberSnaps = value;
					if (this.numberSnaps != null)
					{
						this.OnNumberSnapsChanged();
					}
				}
			}
			private void OnNumberSnapsChanged()
			{
				// Unlike the increment, this is written straight to the grid without a command, so
				// it cannot be undone.
				this.viewer.View.Grid.NumberOfSnaps = this.numberSnaps.OriginalPoint;
			}

			/// <summary>Returns a textual representation of the WrappedGrid.</summary>
			/// <param name="culture">Specific culture or null for current culture.</param>
			/// <returns>A textual representation of the WrappedGrid.</returns>
			/// <remarks>Increment: {increment}, Number: {number of snaps}.</remarks>
			public override string ToString(CultureInfo culture)
			{
				// Reading Increment and NumberOfSnaps here re-syncs both wrappers from the live
				// grid.
				return string.Format(culture, "Increment: {0}, Number: {1}", this.Increment.ToString(), this.NumberOfSnaps);
			}
		}

		/// <summary>Wrapper for displaying Grid.NumberOfSnaps.</summary>
		public class WrappedNumberPointF : WrappedObject
		{
			/// <summary>Raised when the X or Y values are changed.</summary>
			public delegate void OnPointChanged();
			/// <summary>
			/// May be null; in that case edits only change the wrapped copy.
			/// </summary>
			private OnPointChanged onPointChangedDelegate;

			/// <summary>The original PointF being wrapped.</summary>
			[Browsable(false)]
			public PointF OriginalPoint;

			/// <summary>Initializes a new instance of the WrappedNumberPointF class.</summary>
			/// <param name="point">The PointF to wrap.</param>
			/// <param name="onPointChangedDelegate">A delegate to invoke when an X or Y value is changed.</param>
			public WrappedNumberPointF(PointF point, OnPointChanged onPointChangedDelegate)
			{
				this.OriginalPoint = point;
				this.onPointChangedDelegate = onPointChangedDelegate;
			}

			/// <summary>Gets or sets the X value.</summary>
			[Description("X value.")]
			[RefreshProperties(RefreshProperties.All)]
			public float X
			{
				get { return this.OriginalPoint.X; }
				set
				{
					// The callback runs only on a real change, so setting the same value again
					// triggers nothing.
					if (this.OriginalPoint.X != value)
					{
						this.OriginalPoint.X = value;
						if (this.onPointChangedDelegate != null)
						{
							this.onPointChangedDelegate();
						}
					}
				}
			}

			/// <summary>Gets or sets the Y value.</summary>
			[Description("Y value.")]
			[RefreshProperties(RefreshProperties.All)]
			public float Y
			{
				get { return this.OriginalPoint.Y; }
				set
				{
					if (this.OriginalPoint.Y != value)
					{
						this.OriginalPoint.Y = value;
						if (this.onPointChangedDelegate != null)
						{
							this.onPointChangedDelegate();
						}
					}
				}
			}

			/// <summary>Returns a textual representation of the WrappedNumberPointF.</summary>
			/// <param name="culture">Specific culture or null for current culture.</param>
			/// <returns>A textual representation of the WrappedNumberPointF.</returns>
			/// <remarks>X: {x}, Y: {y}.</remarks>
			public override string ToString(CultureInfo culture)
			{
				return string.Format(culture, "X: {0}, Y: {1}", this.X, this.Y);
			}
		}

		/// <summary>Gets or sets the percentage of the original text scale to use when rendering text.</summary>
		[DisplayName("Text Scale")]
		[Category("Appearance")]
		[Description("Text Scale.")]
		[Browsable(false)]
		[TypeConverter(typeof(PercentageConverter))]
		public float TextRenderingScale
		{
			// Reports 1, meaning full scale, when no viewer is wrapped.
			get { return this.OriginalObject != null ? this.OriginalObject.TextRenderingScale : 1F; }
			set { this.OriginalObject.TextRenderingScale = value; }
		}

		/// <summary>Gets or sets the default brush color.</summary>
		[DisplayName("Fill Color")]
		[Category("Drawing Defaults")]
		[Description("The default fill color.")]
		public Color DefaultBrushColor
		{
			get { return this.OriginalObject.DefaultBrushColor; }
			set { this.OriginalObject.DefaultBrushColor = value; }
		}
		/// <summary>Gets or sets the default font style for text.</summary>
		[DisplayName("Font")]
		[Category("Drawing Defaults")]
		[Description("The default font style for text.")]
		public WrappedFont Font
		{
			get
			{
				// The cached font wrapper is refreshed from the viewer's default font on each
				// read.
				if (this.wrappedFont != null)
				{
					this.wrappedFont.OriginalFont = this.OriginalObject.DefaultDrawingFont;
				}
				else if (this.wrappedFont == null)
				{
					// A new identity Matrix2d is passed as the transform for the wrapped font.
					this.wrappedFont = new WrappedFont(this.OriginalObject.DefaultDrawingFont, this.OnFontPropertyChanged, new Matrix2d());
				}
				return this.wrappedFont;
			}
			set
			{
				this.wrappedFont = value;
				if (this.wrappedFont != null)
				{
					// Passing null event args is enough here, because the handler only copies the
					// font back.
					this.OnFontPropertyChanged(this, null);
				}
			}
		}
		private void OnFontPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The whole wrapped font is copied back whenever any of its properties changes.
			this.OriginalObject.DefaultDrawingFont = this.wrappedFont.OriginalFont;
		}

		/// <summary>Gets or sets the default text color.</summary>
		[DisplayName("Font Color")]
		[Category("Drawing Defaults")]
		[Description("The default text color.")]
		public Color DefaultFontColor
		{
			get { return this.OriginalObject.DefaultFontColor; }
			set { this.OriginalObject.DefaultFontColor = value; }
		}
		/// <summary>Gets or sets the default line style for new lines and outlines.</summary>
		[DisplayName("Line Style")]
		[Category("Drawing Defaults")]
		[Description("The default style for lines and outlines.")]
		[TypeConverter(typeof(WrappedObjectConverter<WrappedPen>))]
		public WrappedPen DefaultPen
		{
			get
			{
				if (this.wrappedPen != null)
				{
					// The cached pen wrapper is refreshed from the viewer's default pen on each
					// read.
					this.wrappedPen.OriginalPen = this.OriginalObject.DefaultPen;
				}
				else if (this.wrappedPen == null)
				{
					this.wrappedPen = new WrappedPen(this.OriginalObject.DefaultPen, this.OnPenPropertyChanged);
				}
				return this.wrappedPen;
			}
			set
			{
				this.wrappedPen = value;
				if (this.wrappedPen != null)
				{
					this.OnPenPropertyChanged(this, null);
				}
			}
		}
		private void OnPenPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The whole wrapped pen is copied back whenever any of its properties changes.
			this.OriginalObject.DefaultPen = this.wrappedPen.OriginalPen;
		}

		/// <summary>Gets or sets the default outline/pen width.</summary>
		[Browsable(false)]
		[DisplayName("Outline Width")]
		[Category("Drawing Defaults")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public float DefaultPenWidth
		{
			get { return this.OriginalObject.DefaultPenWidth; }
			set { this.OriginalObject.DefaultPenWidth = value; }
		}

		/// <summary>Gets the drawing environment associated with this document.</summary>
		[DisplayName("Drawing Type")]
		[Category("General Information")]
		public string EnvironmentName
		{
			get { return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.Environment != null ? this.OriginalObject.AudioView.Environment.Name : null; }
		}

		/// <summary>Gets the number of items in the drawing.</summary>
		[DisplayName("Shape Count")]
		[Category("General Information")]
		[Description("Number of items contained in this drawing.")]
		public int Count
		{
			// Counts only the top-level items in the root collection; TotalCount below counts
			// every nested item.
			get { return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? this.OriginalObject.AudioView.DrawObjects.Count : 0; }
		}

		/// <summary>Gets the number of drawing entities in the drawing.</summary>
		[DisplayName("Entity Count")]
		[Category("General Information")]
		[Description("Number of drawing entities contained in this drawing.")]
		public int TotalCount
		{
			get
			{
				if (this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null)
				{
					int count = 0;
					// Every object visited in the tree is counted, including the root passed in if
					// the visitor visits it.
					Viewer.VisitDrawObjectTree(this.OriginalObject.AudioView.DrawObjects, delegate(DrawObject drawObject)
					{
						count++;
					});
					return count;
				}
				return 0;
			}
		}

		/// <summary>Gets the symbol text handling mode used for newly added symbols.</summary>
		[DisplayName("Symbol Text Mode")]
		[Category("General Information")]
		[Description("The text handling mode for newly added symbols.")]
		public string SymbolTextHeightMode
		{
			// Reports "Classic" when no viewer is wrapped.
			get { return this.OriginalObject != null ? this.OriginalObject.NewSymbolTextHeightModeName : "Classic"; }
		}

		/// <summary>Gets or sets cable-bridging enabled flag.</summary>
		[Browsable(true)]
		[DisplayName("Cable Bridging Enabled")]
		[Category("Cable Bridging")]
		[Description("Turn cable bridging on or off for this drawing.")]
		public bool CableBridgingEnabled
		{
			get
			{
				// When the root is missing, bridging reads as off.
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null && BridgedPolyLineDrawObject.GetCableBridgingEnabledFromRoot(this.OriginalObject.AudioView.DrawObjects);
			}
			set
			{
				// Bridging settings are stored as named attributes on the root draw-object
				// collection; the names must match what the static getters on
				// BridgedPolyLineDrawObject read.
				this.SetRootDrawObjectAttribute("_cb_CableBridgingEnabled", value);
			}
		}

		/// <summary>Gets or sets cable-bridge-diameter value.</summary>
		[Browsable(true)]
		[DisplayName("Diameter")]
		[Category("Cable Bridging")]
		[Description("The diameter of the (180 degree) arc used to draw a singular cable bridge. Half this distance is used for the (90 degree) arc at each end of a coalesced cable bridge.")]
		[TypeConverter(typeof(DrawingValueConverter<float>))]
		public float CableBridgeDiameter
		{
			get
			{
				// When the root is missing, this falls back to 25 drawing units.
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? BridgedPolyLineDrawObject.GetCableBridgeDiameterFromRoot(this.OriginalObject.AudioView.DrawObjects) : 25F;
			}
			set
			{
				this.SetRootDrawObjectAttribute("_cb_CableBridgeDiameter", value);
			}
		}

		/// <summary>Gets or sets the cable-bridge-direction value.</summary>
		[Browsable(true)]
		[DisplayName("Direction")]
		[Category("Cable Bridging")]
		[Description("Determines the axis on which cable bridging should be displayed: horizontal or vertical.")]
		public BridgedPolyLineDrawObject.BridgeDirection BridgeDirection
		{
			get
			{
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? BridgedPolyLineDrawObject.GetCableBridgeDirectionFromRoot(this.OriginalObject.AudioView.DrawObjects) : BridgedPolyLineDrawObject.BridgeDirection.Horizontal;
			}
			set
			{
				// Enums are stored as their integer values.
				this.SetRootDrawObjectAttribute("_cb_CableBridgeDirection", (int)value);
			}
		}

		/// <summary>Gets or sets the cable-bridging-coalescence-distance value.</summary>
		[Browsable(true)]
		[DisplayName("Coalesce Length")]
		[Category("Cable Bridging")]
		[Description("The maximum distance between adjacent cable bridges within which they will be combined. Cable intersections which are further apart will be drawn as separate bridges.")]
		[TypeConverter(typeof(DrawingValueConverter<float>))]
		public float CableBridgeBridgeDistance
		{
			get
			{
				// When the root is missing, this falls back to 50 drawing units.
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? BridgedPolyLineDrawObject.GetCableBridgingCoalesceDistanceFromRoot(this.OriginalObject.AudioView.DrawObjects) : 50F;
			}
			set
			{
				this.SetRootDrawObjectAttribute("_cb_CableBridgingCoalesceDistance", value);
			}
		}

		/// <summary>Gets or sets the cable-bridge-orientation value.</summary>
		[Browsable(true)]
		[DisplayName("Orientation")]
		[Category("Cable Bridging")]
		[Description("Determines how cable bridging is displayed in the document: above or below the cable for the horizontal axis, or to the right or the left of the cable for the vertical axis.")]
		public BridgedPolyLineDrawObject.BridgeOrientation BridgeOrientation
		{
			get
			{
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? BridgedPolyLineDrawObject.GetCableBridgeOrientationFromRoot(this.OriginalObject.AudioView.DrawObjects) : BridgedPolyLineDrawObject.BridgeOrientation.BelowOrLeft;
			}
			set
			{
				this.SetRootDrawObjectAttribute("_cb_CableBridgeOrientation", (int)value);
			}
		}

		/// <summary>Gets or sets the cable-bridge-style value.</summary>
		[Browsable(true)]
		[DisplayName("Style")]
		[Category("Cable Bridging")]
		[Description("Determines the style in which cable bridging is displayed in the document: as a bridge, or as a gap.")]
		public BridgedPolyLineDrawObject.BridgeStyle BridgeStyle
		{
			get
			{
				return this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null ? BridgedPolyLineDrawObject.GetCableBridgeStyleFromRoot(this.OriginalObject.AudioView.DrawObjects) : BridgedPolyLineDrawObject.BridgeStyle.GapOver;
			}
			set
			{
				this.SetRootDrawObjectAttribute("_cb_CableBridgeStyle", (int)value);
			}
		}

		private DrawObject GetTopMostDrawObject()
		{
			DrawObject drawObject = null;
			// Climbs Parent links from the view's collection to the outermost object; returns null
			// when there is no view or collection.
			if (this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null)
			{
				drawObject = this.OriginalObject.AudioView.DrawObjects;
				while (drawObject.Parent != null)
				{
					drawObject = drawObject.Parent;
				}
			}
			return drawObject;
		}

		/// <summary>
		/// Adds the attribute on first set, otherwise overwrites its value; when there is no
		/// collection, the write is dropped.
		/// </summary>
		private void SetRootDrawObjectAttribute(string name, object value)
		{
			if (this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null && this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection != null)
			{
				if (!this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection.Contains(name))
				{
					this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection.Add(new Renvizo.Attribute(name, value));
				}
				else
				{
					this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection[name].Value = value;
				}
			}
		}

		private bool GetRootDrawObjectAttributeBool(string name, bool defaultValue)
		{
			if (this.OriginalObject != null && this.OriginalObject.AudioView != null && this.OriginalObject.AudioView.DrawObjects != null && this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection != null && this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection.Contains(name))
			{
				// The cast assumes the stored value is a bool and throws if it is some other type.
				return (bool)this.OriginalObject.AudioView.DrawObjects.ExtraDataCollection[name].Value;
			}
			return defaultValue;
		}
	}
}
