using System;

namespace Renvizo.Project
{
    /// <summary>A product of the catalogue, whose symbol the product provider gives.</summary>
    [Serializable]
    public class Product
    {
        public Product(Guid guid, string description, string modelNumber, string manufacturerName)
        {
            this.Guid = guid;
            this.Description = description;
            this.ModelNumber = modelNumber;
            this.ManufacturerName = manufacturerName;
        }

        public Guid Guid { get; private set; }

        public string Description { get; private set; }

        public string ModelNumber { get; private set; }

        public string ManufacturerName { get; private set; }
    }
}
