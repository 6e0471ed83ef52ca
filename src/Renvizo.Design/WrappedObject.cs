using System.ComponentModel;
using System.Globalization;

namespace Renvizo.Design
{
    /// <summary>Base of the small objects that show a value's parts in the property grid.</summary>
    public class WrappedObject
    {
        public override string ToString()
        {
            return this.ToString(CultureInfo.CurrentCulture);
        }

        public virtual string ToString(CultureInfo culture)
        {
            return this.GetType().Name;
        }
    }
}
