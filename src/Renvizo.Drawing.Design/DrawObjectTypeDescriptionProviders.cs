using Renvizo.Design;

namespace Renvizo.Drawing.Design
{
    /// <summary>Shows a plain group in the property grid as its WrappedDrawObjectCollection.</summary>
    public class DrawObjectCollectionTypeDescriptionProvider : WrapperTypeDescriptionProvider
    {
        protected override object CreateWrapper(object instance)
        {
            return instance.GetType() == typeof(DrawObjectCollection) ? new WrappedDrawObjectCollection((DrawObjectCollection)instance) : null;
        }
    }

    /// <summary>Shows a cable in the property grid as its WrappedCable.</summary>
    public class CableTypeDescriptionProvider : WrapperTypeDescriptionProvider
    {
        protected override object CreateWrapper(object instance)
        {
            return new WrappedCable((Cable)instance);
        }
    }
}
