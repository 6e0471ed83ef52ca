using System;

namespace Renvizo.Design
{
    /// <summary>Marks a property whose edits the property grid records no command for.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SuppressPropertyValueChangedCommandAttribute : System.Attribute
    {
        public SuppressPropertyValueChangedCommandAttribute(bool suppress)
        {
            this.Suppress = suppress;
        }

        public bool Suppress { get; private set; }
    }
}
