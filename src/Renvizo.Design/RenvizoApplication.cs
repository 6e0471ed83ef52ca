using System;
using System.ComponentModel.Design;

namespace Renvizo.Design
{
    /// <summary>
    /// The host's application object. The last one created is the current application; its
    /// service container (asked for as IServiceProvider) holds the host's services.
    /// </summary>
    public class RenvizoApplication
    {
        private readonly ServiceContainer serviceContainer = new ServiceContainer();

        public RenvizoApplication()
        {
            CurrentApplication = this;
        }

        public static RenvizoApplication CurrentApplication { get; private set; }

        public ServiceContainer ServiceContainer
        {
            get { return this.serviceContainer; }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IServiceProvider))
            {
                return this.serviceContainer;
            }
            return this.serviceContainer.GetService(serviceType);
        }
    }
}
