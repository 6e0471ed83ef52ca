/*
 * Holds one drawing's state: the root object collection, layers, grid, connections and display
 * units. It also carries the change protocol that editing code runs through, asking Changing first
 * and calling Changed after the edit. Setting either DisplayUnits or DisplayPrecision raises
 * DrawingUnitsChanged, even when the value does not change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Renvizo.Drawing
{
    /// <summary>
    /// A drawing: its objects, layers, units and grid, with the selection and the change
    /// protocol (Changing may be vetoed; Changed raises OnChanged).
    /// </summary>
    [Serializable]
    public class DrawingView
    {
        private readonly DrawObjectCollection drawObjects = new DrawObjectCollection();
        private readonly LayerCollection layers = new LayerCollection();
        private readonly Grid grid = new Grid();
        private readonly List<Connection> connections = new List<Connection>();
        private DrawingUnits displayUnits = DrawingUnits.Millimeters;
        private int displayPrecision = 1;
        /// <summary>
        /// Not serialized, so after loading it is null until the Selection getter creates an empty
        /// one.
        /// </summary>
        [NonSerialized]
        private SelectionCollection selection;

        /// <summary>
        /// The handler fields are not serialized, so handlers have to be attached again after the
        /// view is loaded.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<ChangingEventArgs> OnChanging;

        [field: NonSerialized]
        public event EventHandler<ChangedEventArgs> OnChanged;

        [field: NonSerialized]
        public event EventHandler DrawingUnitsChanged;

        public SelectionCollection Selection
        {
            get { return this.selection ?? (this.selection = new SelectionCollection()); }
        }

        public DrawObjectCollection DrawObjects
        {
            get { return this.drawObjects; }
        }

        public Grid Grid
        {
            get { return this.grid; }
        }

        public LayerCollection Layers
        {
            get { return this.layers; }
        }

        public Layer CurrentLayer { get; set; }

        /// <summary>Gets the connections made between objects' connection points.</summary>
        public List<Connection> Connections
        {
            get { return this.connections; }
        }

        public DrawingUnits DisplayUnits
        {
            get { return this.displayUnits; }
            // Raises DrawingUnitsChanged without comparing against the old value.
            set
            {
                this.displayUnits = value;
                this.OnDrawingUnitsChanged();
            }
        }

        public int DisplayPrecision
        {
            get { return this.displayPrecision; }
            set
            {
                this.displayPrecision = value;
                this.OnDrawingUnitsChanged();
            }
        }

        /// <summary>Gets or sets the world rectangle last zoomed to.</summary>
        public RectangleF LastZoomSettings { get; set; }

        /// <summary>Asks the handlers whether the objects may change; false when one vetoes.</summary>
        public bool Changing(SelectionCollection selection)
        {
            // When no handler is attached, the result is whatever ContinueChanging a new
            // ChangingEventArgs starts with; handlers run in order on the same arguments, so the
            // value the last one leaves is what gets returned.
            ChangingEventArgs e = new ChangingEventArgs(selection);
            if (this.OnChanging != null)
            {
                this.OnChanging(this, e);
            }
            return e.ContinueChanging;
        }

        public void Changed(SelectionCollection selection)
        {
            // Raised only when at least one handler is attached.
            if (this.OnChanged != null)
            {
                this.OnChanged(this, new ChangedEventArgs(selection));
            }
        }

        private void OnDrawingUnitsChanged()
        {
            if (this.DrawingUnitsChanged != null)
            {
                this.DrawingUnitsChanged(this, EventArgs.Empty);
            }
        }
    }
}
