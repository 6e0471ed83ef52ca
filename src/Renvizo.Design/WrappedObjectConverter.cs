/*
 * Converts wrapped objects to their culture-aware text while keeping them expandable in the
 * property grid; other values and target types go to ExpandableObjectConverter.
 */
using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Design
{
    /// <summary>Shows a wrapped object as its text, expandable to its properties.</summary>
    public class WrappedObjectConverter<T> : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            WrappedObject wrappedObject = value as WrappedObject;
            if (destinationType == typeof(string) && wrappedObject != null)
            {
                // A null culture falls back to the current culture before the wrapper formats
                // itself.
                return wrappedObject.ToString(culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
