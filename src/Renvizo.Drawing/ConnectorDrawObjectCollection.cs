using System;

namespace Renvizo.Drawing
{
    /// <summary>A cable drawn point by point between connection points.</summary>
    [Serializable]
    public class ConnectorDrawObjectCollection : Cable
    {
    }
}
