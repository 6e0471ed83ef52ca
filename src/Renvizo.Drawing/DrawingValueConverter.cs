/*
 * Works as the property-grid converter for a length of numeric type T: it shows the unit symbol
 * and reads units and precision from the IDrawingUnitsService of the current application when one
 * is present. Parsed text comes back from the base as a double and is converted to T.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Renvizo.Design;

namespace Renvizo.Drawing
{
    /// <summary>
    /// Shows a length of type T in the application's display units (millimetres when the
    /// application has no units service) and reads it back.
    /// </summary>
    public class DrawingValueConverter<T> : DrawingUnitsConverter
    {
        public DrawingValueConverter()
        {
            this.ShowUnitsSymbol = true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Example: with T as float, "12.5 cm" parses to 1250.0 and comes back as 1250f; a
            // non-string value goes to the TypeConverter base, which throws when it cannot convert
            // it.
            return Convert.ChangeType(base.ConvertFrom(context, culture, value), typeof(T), CultureInfo.InvariantCulture);
        }

        protected override DrawingUnits GetUnits()
        {
            IDrawingUnitsService service = this.GetService();
            // A service that reports Unknown falls back to the Units property.
            return service == null || service.DisplayUnits == DrawingUnits.Unknown ? this.Units : service.DisplayUnits;
        }

        protected override int GetPrecision()
        {
            IDrawingUnitsService service = this.GetService();
            // Unlike units, precision has no fallback once a service exists: its value is always
            // used.
            return service == null ? this.Precision : service.DisplayPrecision;
        }

        private IDrawingUnitsService GetService()
        {
            RenvizoApplication application = RenvizoApplication.CurrentApplication;
            return application == null ? null : application.GetService(typeof(IDrawingUnitsService)) as IDrawingUnitsService;
        }
    }
}
