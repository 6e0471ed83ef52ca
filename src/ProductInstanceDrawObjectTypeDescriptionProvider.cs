using Renvizo.Design;
using Renvizo.Project;
using Renvizo.Project.Design;

namespace Renvizo.Audio.Design
{
    /// <summary>
    /// Shows a product symbol in the property grid as its WrappedProductInstanceDrawObject, with
    /// the application's project service; a symbol with no instance shows as it is.
    /// </summary>
    public class ProductInstanceDrawObjectTypeDescriptionProvider : WrapperTypeDescriptionProvider
    {
        protected override object CreateWrapper(object instance)
        {
            ProductInstanceDrawObjectCollection symbol = (ProductInstanceDrawObjectCollection)instance;
            IProjectService projectService = RenvizoProjectApplication.CurrentApplication == null ? null :
                RenvizoProjectApplication.CurrentApplication.GetService(typeof(IProjectService)) as IProjectService;
            if (symbol.ProductInstance == null || projectService == null)
            {
                return null;
            }
            return new WrappedProductInstanceDrawObject(symbol, projectService);
        }
    }
}
