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
}
