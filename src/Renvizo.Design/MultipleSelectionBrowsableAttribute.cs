using System;

namespace Renvizo.Design
{
    /// <summary>Marks a property shown when objects of different types are selected together.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MultipleSelectionBrowsableAttribute : System.Attribute
    {
        /// <summary>Unmarked properties are not shown for a mixed selection.</summary>
        public static readonly MultipleSelectionBrowsableAttribute Default = new MultipleSelectionBrowsableAttribute(false);

        public MultipleSelectionBrowsableAttribute(bool browsable)
        {
            this.Browsable = browsable;
        }

        public bool Browsable { get; private set; }

        public override bool Equals(object obj)
        {
            MultipleSelectionBrowsableAttribute other = obj as MultipleSelectionBrowsableAttribute;
            return other != null && other.Browsable == this.Browsable;
        }

        public override int GetHashCode()
        {
            return this.Browsable.GetHashCode();
        }

        public override bool IsDefaultAttribute()
        {
            return this.Equals(Default);
        }
    }
}
