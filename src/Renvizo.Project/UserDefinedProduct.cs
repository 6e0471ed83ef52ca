using System;
using System.Collections.Generic;

namespace Renvizo.Project
{
    /// <summary>A product the user defined, registered by its Guid; its symbol may be an SD72 archive.</summary>
    public class UserDefinedProduct
    {
        private static readonly Dictionary<Guid, UserDefinedProduct> registry = new Dictionary<Guid, UserDefinedProduct>();

        public UserDefinedProduct(Guid guid, bool isSD72Symbol)
        {
            this.Guid = guid;
            this.IsSD72Symbol = isSD72Symbol;
        }

        public Guid Guid { get; private set; }

        /// <summary>Gets whether the symbol is a gzip of an archived drawing view.</summary>
        public bool IsSD72Symbol { get; private set; }

        public static void Register(UserDefinedProduct product)
        {
            registry[product.Guid] = product;
        }

        public static bool IsUserDefinedProduct(Guid productGuid)
        {
            return registry.ContainsKey(productGuid);
        }

        public static UserDefinedProduct GetUserDefinedProduct(Guid productGuid)
        {
            UserDefinedProduct product;
            return registry.TryGetValue(productGuid, out product) ? product : null;
        }
    }
}
