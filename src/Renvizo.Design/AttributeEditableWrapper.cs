/*
 * Wraps one Attribute so that a grid or collection editor can edit its Name and Value. Every set
 * writes straight through to the wrapped attribute and raises PropertyChanged with the wrapper as
 * sender, even when the value is unchanged. AttributeCollectionEditableWrapper forwards these
 * events for its items.
 */
using System.ComponentModel;

namespace Renvizo.Design
{
    /// <summary>An editable copy of one attribute; edits raise PropertyChanged.</summary>
    public class AttributeEditableWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// A new wrapper made without an attribute starts with an empty name and an empty value.
        /// </summary>
        public AttributeEditableWrapper()
            : this(new Attribute(string.Empty, string.Empty))
        {
        }

        public AttributeEditableWrapper(Attribute attribute)
        {
            this.Attribute = attribute;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return this.Attribute.Name; }
            set
            {
                // The attribute is updated before the event, so handlers read the new name.
                this.Attribute.Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public object Value
        {
            get { return this.Attribute.Value; }
            set
            {
                this.Attribute.Value = value;
                this.OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Hidden from the grid, so only Name and Value appear as the item's properties.
        /// </summary>
        [Browsable(false)]
        public Attribute Attribute { get; private set; }

        public override string ToString()
        {
            // The name is the text a list or collection editor shows for the item.
            return this.Name;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
