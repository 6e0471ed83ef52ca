using System.ComponentModel;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Property-grid face of a cable: its layer, line and attributes, whose edits are raised
    /// through PropertyChanged with this wrapper as sender.
    /// </summary>
    public class WrappedCable : INotifyPropertyChanged
    {
        public WrappedCable(Cable cable)
        {
            this.OriginalObject = cable;
            this.Attributes = new AttributeCollectionEditableWrapper(cable.ExtraDataCollection);
            this.Attributes.PropertyChanged += this.Attributes_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public Cable OriginalObject { get; private set; }

        [Category("Appearance")]
        [MultipleSelectionBrowsable(true)]
        [TypeConverter(typeof(LayerConverter))]
        [Editor(typeof(LayersPropertyGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Layer Layer
        {
            get { return this.OriginalObject.Layer; }
            set { this.OriginalObject.Layer = value; }
        }

        [Category("Appearance")]
        [DisplayName("Line Color")]
        [MultipleSelectionBrowsable(true)]
        public System.Drawing.Color PenColor
        {
            get { return this.OriginalObject.PenColor; }
            set
            {
                this.OriginalObject.PenColor = value;
                Viewer.VisitDrawObjectTree(this.OriginalObject, drawObject => drawObject.PenColor = value);
            }
        }

        [Category("Attributes")]
        [TypeConverter(typeof(AttributeCollectionConverter))]
        [SuppressPropertyValueChangedCommand(true)]
        public AttributeCollectionEditableWrapper Attributes { get; private set; }

        private void Attributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
