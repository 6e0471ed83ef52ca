/*
 * Wraps adding one product instance to a collection as an undoable command, where Do adds and Undo
 * removes the same instance that was captured at construction.
 */
using Renvizo.Design;

namespace Renvizo.Project.Design
{
    /// <summary>Adds an instance to the project, announcing it; undo takes it out without announcing it.</summary>
    public class AddProductInstanceCommand : Command
    {
        private readonly ProductInstanceCollection productInstances;
        private readonly ProductInstance productInstance;

        public AddProductInstanceCommand(ProductInstanceCollection productInstances, ProductInstance productInstance)
        {
            this.productInstances = productInstances;
            this.productInstance = productInstance;
        }

        public override void Do()
        {
            this.productInstances.Add(this.productInstance);
        }

        /// <summary>
        /// Undo passes the very instance Do added, so it reverses an earlier Do.
        /// </summary>
        public override void Undo()
        {
            this.productInstances.Remove(this.productInstance);
        }
    }
}
