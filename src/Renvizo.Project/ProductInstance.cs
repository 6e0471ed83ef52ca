using System;
using System.Collections.Generic;

namespace Renvizo.Project
{
    /// <summary>One product used in a project, with the accessories fitted to it.</summary>
    [Serializable]
    public class ProductInstance
    {
        private readonly List<ProductInstance> accessories = new List<ProductInstance>();

        public ProductInstance(Product product, string name)
        {
            this.Guid = Guid.NewGuid();
            this.Product = product;
            this.Name = name;
        }

        public Guid Guid { get; private set; }

        public string Name { get; set; }

        public Product Product { get; private set; }

        public List<ProductInstance> Accessories
        {
            get { return this.accessories; }
        }
    }
}
