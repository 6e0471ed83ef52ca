/*
 * Converts float scales to percentage text for display and parses such text back, leaving every
 * other conversion to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Design
{
    /// <summary>Shows a scale such as 1.5 as "150 %" and reads it back.</summary>
    public class PercentageConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is float)
            {
                // At most two decimals, in the given culture: 1.5 gives "150 %" and 0.333 gives
                // "33.3 %".
                return ((float)value * 100).ToString("0.##", culture) + " %";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // The percent sign is optional: "150 %" and "150" both give 1.5, while "1.5" gives
                // 0.015.
                return float.Parse(text.Replace("%", string.Empty).Trim(), culture) / 100F;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
