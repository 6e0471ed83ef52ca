using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Shows a cable in the property grid as its WrappedCable.</summary>
    public class CableTypeDescriptionProvider : WrapperTypeDescriptionProvider
    {
        protected override object CreateWrapper(object instance)
        {
            return new WrappedCable((Cable)instance);
        }
    }
}
