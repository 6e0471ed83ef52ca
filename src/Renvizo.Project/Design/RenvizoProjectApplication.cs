using Renvizo.Design;

namespace Renvizo.Project.Design
{
    /// <summary>The application object of a host that works on projects of product instances.</summary>
    public class RenvizoProjectApplication : RenvizoApplication
    {
    }
}
