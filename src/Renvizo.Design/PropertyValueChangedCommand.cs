/*
 * Records a property-grid edit on a nested property as an undoable command. Do and Undo push the
 * new or the old value down the same descriptor chain, and GetPropertyValue reads a value along
 * such a chain.
 */
using System.ComponentModel;

namespace Renvizo.Design
{
    /// <summary>
    /// Sets a value through a chain of property descriptors, from a selected object down to the
    /// edited item; value-type links are written back up the chain.
    /// </summary>
    public class PropertyValueChangedCommand : Command
    {
        private readonly object component;
        private readonly object oldValue;
        private readonly object newValue;
        private readonly PropertyDescriptor[] chain;

        public PropertyValueChangedCommand(object component, object oldValue, object newValue, PropertyDescriptorCollection propertyDescriptorChain)
        {
            this.component = component;
            this.oldValue = oldValue;
            this.newValue = newValue;
            // The descriptors are copied into an array the command owns, so changing the passed
            // collection after construction does not alter the command.
            this.chain = new PropertyDescriptor[propertyDescriptorChain.Count];
            propertyDescriptorChain.CopyTo(this.chain, 0);
        }

        public override void Do()
        {
            SetPropertyValue(this.component, this.chain, 0, this.newValue);
        }

        public override void Undo()
        {
            SetPropertyValue(this.component, this.chain, 0, this.oldValue);
        }

        public static object GetPropertyValue(object component, PropertyDescriptorCollection propertyDescriptorChain)
        {
            object value = component;
            foreach (PropertyDescriptor propertyDescriptor in propertyDescriptorChain)
            {
                // A null link ends the walk with null instead of asking a descriptor for a
                // property of null; an empty chain returns the component itself.
                if (value == null)
                {
                    return null;
                }
                value = propertyDescriptor.GetValue(value);
            }
            return value;
        }

        private static void SetPropertyValue(object component, PropertyDescriptor[] chain, int index, object value)
        {
            if (chain.Length == 0 || component == null)
            {
                return;
            }
            if (index == chain.Length - 1)
            {
                chain[index].SetValue(component, value);
                return;
            }
            object child = chain[index].GetValue(component);
            SetPropertyValue(child, chain, index + 1, value);
            // For the chain [Location, X] with Location a struct, child is a boxed copy of the
            // point. X is set on that copy, and writing the copy back through Location makes the
            // change reach the component.
            if (child != null && child.GetType().IsValueType && !chain[index].IsReadOnly)
            {
                chain[index].SetValue(component, child);
            }
        }
    }
}
