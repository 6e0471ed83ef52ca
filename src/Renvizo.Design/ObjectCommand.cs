/*
 * Sets one property of an object as an undoable step. The property descriptor is looked up once by
 * name from the target's type. Do saves the current value before writing the new one, and Undo
 * writes the saved value back.
 */
using System.ComponentModel;

namespace Renvizo.Design
{
    /// <summary>Sets a property, found by name, of an object.</summary>
    public class ObjectCommand : Command
    {
        private readonly string description;
        private readonly object target;
        private readonly PropertyDescriptor property;
        private readonly object value;
        private object oldValue;

        public ObjectCommand(string description, object target, string propertyName, object value)
        {
            this.description = description;
            this.target = target;
            this.property = TypeDescriptor.GetProperties(target.GetType())[propertyName];
            this.value = value;
        }

        public override string Description
        {
            get { return this.description; }
        }

        public override void Do()
        {
            // Read on every Do, so a redo after an undo saves whatever value the property has at
            // that moment.
            this.oldValue = this.property.GetValue(this.target);
            this.property.SetValue(this.target, this.value);
        }

        public override void Undo()
        {
            this.property.SetValue(this.target, this.oldValue);
        }
    }
}
