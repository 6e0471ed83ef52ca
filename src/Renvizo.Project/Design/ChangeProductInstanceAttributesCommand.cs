using System.Collections.Generic;
using Renvizo.Design;
using Renvizo.Drawing.Design.Commands;

namespace Renvizo.Project.Design
{
    /// <summary>Replaces an instance's attributes in the project; undo restores the old ones.</summary>
    public class ChangeProductInstanceAttributesCommand : Command
    {
        private readonly AttributeCollection target;
        private readonly List<Attribute> attributes;
        private readonly List<Attribute> oldAttributes;

        public ChangeProductInstanceAttributesCommand(ProductInstance productInstance, AttributeCollection attributes, IProjectService projectService)
        {
            this.ProductInstance = productInstance;
            this.target = projectService.GetInstanceAttributes(productInstance.Guid);
            this.attributes = ChangeDrawObjectAttributesCommand.Copy(attributes);
            this.oldAttributes = ChangeDrawObjectAttributesCommand.Copy(this.target);
        }

        public ProductInstance ProductInstance { get; private set; }

        public override void Do()
        {
            ChangeDrawObjectAttributesCommand.Set(this.target, this.attributes);
        }

        public override void Undo()
        {
            ChangeDrawObjectAttributesCommand.Set(this.target, this.oldAttributes);
        }
    }
}
