using System;

namespace Renvizo
{
    /// <summary>
    /// A named value kept in a draw object's extra data or a product instance's attributes.
    /// </summary>
    [Serializable]
    public class Attribute
    {
        public Attribute()
        {
        }

        public Attribute(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
