using System;

namespace Renvizo.Project
{
    /// <summary>Gives a product's symbol for an environment; the host application provides it.</summary>
    public interface IProductProvider
    {
        byte[] GetSymbol(Guid productGuid, Guid environmentGuid);
    }
}
