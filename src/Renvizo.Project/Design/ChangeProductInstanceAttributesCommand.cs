using System.Collections.Generic;
using Renvizo.Design;

namespace Renvizo.Project.Design
{
    /// <summary>Replaces an instance's attributes in the project; undo restores the old ones.</summary>
    public class ChangeProductInstanceAttributesCommand : Command
    {
        private readonly AttributeCollection target;
        private readonly List<Attribute> attributes = new List<Attribute>();
        private readonly List<Attribute> oldAttributes = new List<Attribute>();

        public ChangeProductInstanceAttributesCommand(ProductInstance productInstance, AttributeCollection attributes, IProjectService projectService)
        {
            this.ProductInstance = productInstance;
            this.target = projectService.GetInstanceAttributes(productInstance.Guid);
            Copy(attributes, this.attributes);
            Copy(this.target, this.oldAttributes);
        }

        public ProductInstance ProductInstance { get; private set; }

        public override void Do()
        {
            this.Set(this.attributes);
        }

        public override void Undo()
        {
            this.Set(this.oldAttributes);
        }

        private void Set(List<Attribute> attributes)
        {
            this.target.Clear();
            attributes.ForEach(attribute => this.target.Add(new Attribute(attribute.Name, attribute.Value)));
        }

        private static void Copy(IEnumerable<Attribute> attributes, List<Attribute> copy)
        {
            foreach (Attribute attribute in attributes)
            {
                copy.Add(new Attribute(attribute.Name, attribute.Value));
            }
        }
    }
}
