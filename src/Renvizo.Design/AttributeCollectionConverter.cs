/*
 * Lets a property grid show an AttributeCollectionEditableWrapper as a single summary row that
 * expands into one row per attribute. ConvertTo gives the summary text, and GetProperties hands
 * over the wrapper's own per-attribute descriptors.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Design
{
    /// <summary>Shows an attribute collection as its count, expandable to one row per attribute.</summary>
    public class AttributeCollectionConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            AttributeCollectionEditableWrapper attributes = value as AttributeCollectionEditableWrapper;
            if (destinationType == typeof(string) && attributes != null)
            {
                // Example: a wrapper holding three attributes shows "(3 attributes)", formatted
                // with the grid's culture.
                return string.Format(culture, "({0} attributes)", attributes.Count);
            }
            // Other values or destination types fall back to TypeConverter's own conversion.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Always true, so the grid offers the expander. Whether rows appear depends on
            // GetProperties below.
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            AttributeCollectionEditableWrapper wrapper = value as AttributeCollectionEditableWrapper;
            // Any value other than a wrapper yields null, which leaves nothing to expand.
            return wrapper == null ? null : wrapper.GetProperties();
        }
    }
}
