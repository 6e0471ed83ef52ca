/*
 * Keeps editable copies of attributes for a property grid and its collection editor. Edits change
 * only the copies, not the collection they were built from. Each item is attached to
 * Item_PropertyChanged while it is in the list, and its Name or Value edits are re-raised with the
 * item as sender. The IList members, which the collection editor uses, raise "Items" with this
 * collection as sender after a structural change. The typed Add and the indexer raise nothing.
 * Dispose detaches every item and drops all subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renvizo.Design
{
    /// <summary>
    /// Editable copies of an attribute collection, one property per attribute. An edited
    /// attribute raises PropertyChanged with its wrapper as sender; adding or removing items
    /// (through the collection editor) raises it with this collection as sender.
    /// </summary>
    public class AttributeCollectionEditableWrapper : IEnumerable<AttributeEditableWrapper>, IList, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// An item is attached when added, inserted or set, and detached when removed, replaced,
        /// cleared or disposed, so each item in the list has one subscription.
        /// </summary>
        private readonly List<AttributeEditableWrapper> items = new List<AttributeEditableWrapper>();

        public AttributeCollectionEditableWrapper()
        {
        }

        /// <summary>
        /// A null collection gives an empty wrapper. Each attribute is rebuilt from its name and
        /// value, so renaming a copy leaves the source attribute's name alone.
        /// </summary>
        public AttributeCollectionEditableWrapper(AttributeCollection attributes)
        {
            if (attributes != null)
            {
                foreach (Attribute attribute in attributes)
                {
                    this.Add(new AttributeEditableWrapper(new Attribute(attribute.Name, attribute.Value)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public AttributeEditableWrapper this[int index]
        {
            get { return this.items[index]; }
            set
            {
                // The outgoing item is detached before the swap, so it stops forwarding edits. No
                // "Items" change is raised for a replacement.
                this.Detach(this.items[index]);
                this.items[index] = value;
                this.Attach(value);
            }
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        /// <summary>
        /// Returns the new item's index, 0 for the first. Unlike IList.Add, it raises no "Items"
        /// notification.
        /// </summary>
        public int Add(AttributeEditableWrapper item)
        {
            this.items.Add(item);
            this.Attach(item);
            return this.items.Count - 1;
        }

        /// <summary>One property per attribute, named after it.</summary>
        public PropertyDescriptorCollection GetProperties()
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            foreach (AttributeEditableWrapper item in this.items)
            {
                // Each descriptor takes the item's name when it is created. An item renamed
                // afterwards keeps its old row name until GetProperties is called again.
                properties.Add(new AttributePropertyDescriptor(item));
            }
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        /// <summary>A new collection of copies of these attributes.</summary>
        public object Clone()
        {
            // The copies are new wrappers, and the clone has no PropertyChanged subscribers of its
            // own.
            AttributeCollectionEditableWrapper clone = new AttributeCollectionEditableWrapper();
            foreach (AttributeEditableWrapper item in this.items)
            {
                clone.Add(new AttributeEditableWrapper(new Attribute(item.Name, item.Value)));
            }
            return clone;
        }

        /// <summary>A name that no attribute here or among others has: "Attribute1", "Attribute2" and so on.</summary>
        public string GetUniqueItemName(IEnumerable<AttributeEditableWrapper> others)
        {
            // Example: items named "Attribute1" here and "Attribute2" among others gives
            // "Attribute3". The loop ends because only finitely many names are taken. A null
            // others makes Concat throw.
            for (int i = 1; ; i++)
            {
                string name = "Attribute" + i;
                if (!this.items.Concat(others).Any(item => item.Name == name))
                {
                    return name;
                }
            }
        }

        public void Dispose()
        {
            // Items stay in the list but no longer forward edits, and no subscriber remains to
            // hear any.
            this.items.ForEach(this.Detach);
            this.PropertyChanged = null;
        }

        public IEnumerator<AttributeEditableWrapper> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (AttributeEditableWrapper)value; }
        }

        int IList.Add(object value)
        {
            int index = this.Add((AttributeEditableWrapper)value);
            // Raised with this collection as sender, so a listener can tell a structural change
            // from an attribute edit, whose sender is the item.
            this.OnPropertyChanged(this, "Items");
            return index;
        }

        void IList.Clear()
        {
            // Detaching first means cleared items keep no handler pointing back at this
            // collection.
            this.items.ForEach(this.Detach);
            this.items.Clear();
            this.OnPropertyChanged(this, "Items");
        }

        bool IList.Contains(object value)
        {
            return this.items.Contains(value as AttributeEditableWrapper);
        }

        int IList.IndexOf(object value)
        {
            return this.items.IndexOf(value as AttributeEditableWrapper);
        }

        void IList.Insert(int index, object value)
        {
            // A wrong index throws from List.Insert before the value is attached or any
            // notification is raised.
            this.items.Insert(index, (AttributeEditableWrapper)value);
            this.Attach((AttributeEditableWrapper)value);
            this.OnPropertyChanged(this, "Items");
        }

        void IList.Remove(object value)
        {
            AttributeEditableWrapper item = value as AttributeEditableWrapper;
            // A value that is not a wrapper, or is not in the list, changes nothing and raises
            // nothing.
            if (item != null && this.items.Remove(item))
            {
                this.Detach(item);
                this.OnPropertyChanged(this, "Items");
            }
        }

        /// <summary>
        /// Goes through Remove so that detaching and the "Items" notification happen once. A bad
        /// index throws from the items lookup first.
        /// </summary>
        void IList.RemoveAt(int index)
        {
            ((IList)this).Remove(this.items[index]);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)this.items).CopyTo(array, index);
        }

        private void Attach(AttributeEditableWrapper item)
        {
            item.PropertyChanged += this.Item_PropertyChanged;
        }

        private void Detach(AttributeEditableWrapper item)
        {
            item.PropertyChanged -= this.Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the item as sender. Only the property name is re-wrapped in new event
            // arguments.
            this.OnPropertyChanged(sender, e.PropertyName);
        }

        private void OnPropertyChanged(object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// An attribute's value as a property of its own. Its edits are recorded through
        /// PropertyChanged, so the grid records no property command of its own for them.
        /// </summary>
        private class AttributePropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// The item whose Value this row reads and writes. The component the grid passes in is
            /// ignored.
            /// </summary>
            private readonly AttributeEditableWrapper item;

            public AttributePropertyDescriptor(AttributeEditableWrapper item)
                : base(item.Name, new System.Attribute[] { new CategoryAttribute("Attributes"), new SuppressPropertyValueChangedCommandAttribute(true) })
            {
                this.item = item;
            }

            public override Type ComponentType
            {
                get { return typeof(object); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                // The grid shows the value's ToString text. A null value stays null.
                return this.item.Value == null ? null : this.item.Value.ToString();
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                // The value comes from the grid as a string, since PropertyType is string. The
                // item's setter raises "Value", which the collection forwards.
                this.item.Value = value;
            }

            public override bool ShouldSerializeValue(object component)
            {
                // Returning false means the grid never shows the value as changed from a default.
                return false;
            }
        }
    }
}
