/*
 * Turns a layer collection into text such as "(3 layers)", formatting the count with the given
 * culture. Other values or target types go to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Drawing.Design
{
    /// <summary>Shows a layer collection as its count.</summary>
    public class LayerCollectionConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            LayerCollection layers = value as LayerCollection;
            if (destinationType == typeof(string) && layers != null)
            {
                return string.Format(culture, "({0} layers)", layers.Count);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
