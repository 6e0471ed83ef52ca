using Renvizo.Design;

namespace Renvizo.Project.Design
{
    /// <summary>Removes an instance from the project; undo puts it back at its place without announcing it.</summary>
    public class RemoveProductInstanceCommand : Command
    {
        private readonly ProductInstanceCollection productInstances;
        private readonly ProductInstance productInstance;
        private int index;

        public RemoveProductInstanceCommand(ProductInstanceCollection productInstances, ProductInstance productInstance)
        {
            this.productInstances = productInstances;
            this.productInstance = productInstance;
        }

        public override void Do()
        {
            this.index = this.productInstances.IndexOf(this.productInstance);
            this.productInstances.Remove(this.productInstance);
        }

        public override void Undo()
        {
            if (this.index >= 0)
            {
                this.productInstances.Insert(this.index, this.productInstance);
            }
        }
    }
}
