using System;

namespace Renvizo.Project
{
    /// <summary>A kind of drawing (such as a rack elevation), for which products have their own symbols.</summary>
    [Serializable]
    public class Environment
    {
        public Environment(Guid guid, string name)
        {
            this.Guid = guid;
            this.Name = name;
        }

        public Guid Guid { get; private set; }

        public string Name { get; private set; }
    }
}
