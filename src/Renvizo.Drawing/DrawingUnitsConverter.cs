/*
 * Formats and parses lengths: a world value, in tenths of a millimetre, is divided by the number
 * of world units in the chosen display unit and printed with a fixed number of decimals, and
 * parsing reverses this. The static Format and Parse carry the arithmetic, while the TypeConverter
 * overrides call them with units and precision taken from the virtual GetUnits and GetPrecision,
 * which subclasses can redirect.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Drawing
{
    /// <summary>Converts a length in world units (tenths of a millimetre) to and from display text.</summary>
    public class DrawingUnitsConverter : TypeConverter
    {
        public DrawingUnitsConverter()
        {
            this.Units = DrawingUnits.Millimeters;
            this.Precision = 1;
        }

        public bool ShowUnitsSymbol { get; set; }

        public DrawingUnits Units { get; set; }

        public int Precision { get; set; }

        /// <summary>World units in one display unit.</summary>
        public static double WorldUnitsPer(DrawingUnits units)
        {
            switch (units)
            {
                // Example: 100 world units in a centimetre, because a centimetre is 100 tenths of
                // a millimetre.
                case DrawingUnits.Centimeters: return 100;
                case DrawingUnits.Meters: return 10000;
                case DrawingUnits.Inches: return 254;
                case DrawingUnits.Feet: return 3048;
                // Millimeters and Unknown both fall through to 10.
                default: return 10;
            }
        }

        public static string Symbol(DrawingUnits units)
        {
            switch (units)
            {
                case DrawingUnits.Centimeters: return "cm";
                case DrawingUnits.Meters: return "m";
                case DrawingUnits.Inches: return "in";
                case DrawingUnits.Feet: return "ft";
                default: return "mm";
            }
        }

        public static string Format(double worldValue, DrawingUnits units, int precision, bool showUnitsSymbol)
        {
            // Negative precision is clamped to 0, and the invariant culture always gives '.' as
            // the decimal separator. Example: 2540 in Inches at precision 2 gives 2540 / 254 =
            // "10.00".
            string text = (worldValue / WorldUnitsPer(units)).ToString("F" + Math.Max(0, precision), CultureInfo.InvariantCulture);
            return showUnitsSymbol ? text + " " + Symbol(units) : text;
        }

        public static double Parse(string text, DrawingUnits units)
        {
            text = text.Trim();
            string symbol = Symbol(units);
            // The unit symbol is optional and case-insensitive: "12.5 CM" and "12.5" both parse to
            // 12.5 × 100 = 1250 for Centimeters.
            if (text.EndsWith(symbol, StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - symbol.Length);
            }
            // Text that is not a number makes double.Parse throw a FormatException; the culture is
            // invariant, so a comma is not read as a decimal separator.
            return double.Parse(text.Trim(), CultureInfo.InvariantCulture) * WorldUnitsPer(units);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only non-string, non-null values are formatted as lengths; everything else goes to
            // the base converter.
            if (destinationType == typeof(string) && value != null && !(value is string))
            {
                return Format(Convert.ToDouble(value, CultureInfo.InvariantCulture), this.GetUnits(), this.GetPrecision(), this.ShowUnitsSymbol);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return Parse(text, this.GetUnits());
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Hooks through which a subclass can take units and precision from somewhere other than
        /// the properties.
        /// </summary>
        protected virtual DrawingUnits GetUnits()
        {
            return this.Units;
        }

        protected virtual int GetPrecision()
        {
            return this.Precision;
        }
    }
}
