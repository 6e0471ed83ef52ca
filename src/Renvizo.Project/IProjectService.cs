using System;

namespace Renvizo.Project
{
    /// <summary>The project's store of instance attributes; the host application provides it.</summary>
    public interface IProjectService
    {
        AttributeCollection GetInstanceAttributes(Guid productInstanceGuid);
    }
}
