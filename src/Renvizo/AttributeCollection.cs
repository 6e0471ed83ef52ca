using System;
using System.Collections;
using System.Collections.Generic;

namespace Renvizo
{
    /// <summary>
    /// Attributes in the order they were added, looked up by name.
    /// </summary>
    [Serializable]
    public class AttributeCollection : IEnumerable<Attribute>
    {
        private readonly List<Attribute> attributes = new List<Attribute>();

        public int Count
        {
            get { return this.attributes.Count; }
        }

        /// <summary>Gets the attribute of that name, or null when there is none.</summary>
        public Attribute this[string name]
        {
            get { return this.attributes.Find(attribute => attribute.Name == name); }
        }

        public void Add(Attribute attribute)
        {
            this.attributes.Add(attribute);
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Clear()
        {
            this.attributes.Clear();
        }

        public IEnumerator<Attribute> GetEnumerator()
        {
            return this.attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
