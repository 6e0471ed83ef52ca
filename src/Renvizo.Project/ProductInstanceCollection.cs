using System;
using System.Collections;
using System.Collections.Generic;

namespace Renvizo.Project
{
    /// <summary>A project's product instances; adding one and removing one are announced.</summary>
    public class ProductInstanceCollection : IEnumerable<ProductInstance>
    {
        private readonly List<ProductInstance> productInstances = new List<ProductInstance>();

        public event EventHandler<ProductInstancesEventArgs> ProductInstanceAdded;

        public event EventHandler<ProductInstancesEventArgs> ProductInstanceRemoved;

        public int Count
        {
            get { return this.productInstances.Count; }
        }

        public void Add(ProductInstance productInstance)
        {
            this.productInstances.Add(productInstance);
            if (this.ProductInstanceAdded != null)
            {
                this.ProductInstanceAdded(this, new ProductInstancesEventArgs(productInstance));
            }
        }

        /// <summary>Puts an instance back at an index without announcing it, as an undo does.</summary>
        public void Insert(int index, ProductInstance productInstance)
        {
            this.productInstances.Insert(Math.Min(index, this.productInstances.Count), productInstance);
        }

        /// <summary>Removes an instance without announcing it; FireRemoved announces it.</summary>
        public bool Remove(ProductInstance productInstance)
        {
            return this.productInstances.Remove(productInstance);
        }

        public int IndexOf(ProductInstance productInstance)
        {
            return this.productInstances.IndexOf(productInstance);
        }

        public void FireRemoved(ProductInstance productInstance)
        {
            if (this.ProductInstanceRemoved != null)
            {
                this.ProductInstanceRemoved(this, new ProductInstancesEventArgs(productInstance));
            }
        }

        public IEnumerator<ProductInstance> GetEnumerator()
        {
            return this.productInstances.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class ProductInstancesEventArgs : EventArgs
    {
        public ProductInstancesEventArgs(ProductInstance productInstance)
        {
            this.ProductInstance = productInstance;
        }

        public ProductInstance ProductInstance { get; private set; }
    }
}
