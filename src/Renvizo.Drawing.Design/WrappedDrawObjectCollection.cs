/*
 * A property-grid wrapper around a DrawObjectCollection. Layer and Count read and write the
 * wrapped group directly. Attributes is an editable wrapper over the group's ExtraDataCollection.
 * Its PropertyChanged events are relayed from this object, so a listener that subscribes here
 * hears about attribute edits only. Layer changes are not reported.
 */
using System.ComponentModel;
using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Property-grid face of a plain group: its layer and its attributes, whose edits are raised
    /// through PropertyChanged with this wrapper as sender.
    /// </summary>
    public class WrappedDrawObjectCollection : INotifyPropertyChanged
    {
        public WrappedDrawObjectCollection(DrawObjectCollection drawObjectCollection)
        {
            this.OriginalObject = drawObjectCollection;
            // The attribute wrapper is built once, here, over the group's ExtraDataCollection and
            // is never replaced. The subscription on the next line therefore covers the wrapper's
            // whole life.
            this.Attributes = new AttributeCollectionEditableWrapper(drawObjectCollection.ExtraDataCollection);
            this.Attributes.PropertyChanged += this.Attributes_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Browsable(false)]
        public DrawObjectCollection OriginalObject { get; private set; }

        [Category("Appearance")]
        [MultipleSelectionBrowsable(true)]
        [TypeConverter(typeof(LayerConverter))]
        [Editor(typeof(LayersPropertyGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Layer Layer
        {
            get { return this.OriginalObject.Layer; }
            // The layer is written straight to the group and no PropertyChanged is raised for it.
            set { this.OriginalObject.Layer = value; }
        }

        [Category("General Information")]
        [DisplayName("Shape Count")]
        public int Count
        {
            // Count is read live, so it follows children that are added or removed after the
            // wrapper is made.
            get { return this.OriginalObject.Count; }
        }

        [Category("General Information")]
        [TypeConverter(typeof(AttributeCollectionConverter))]
        [SuppressPropertyValueChangedCommand(true)]
        public AttributeCollectionEditableWrapper Attributes { get; private set; }

        /// <summary>
        /// Relays an attribute edit with this wrapper as sender, in place of the inner attribute
        /// wrapper. The event args, including the property name, pass through unchanged.
        /// </summary>
        private void Attributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no subscribers the edit is still applied to the attributes, but nobody hears of
            // it.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
