/*
 * Moves one object to a new index in a given collection. It records the prior index on each Do so
 * that Undo can move the object back with the same remove-then-insert step.
 */
using System;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Moves an object to another place in its collection's drawing order.</summary>
    public class ChangeOrderCommand : Command
    {
        private readonly DrawObjectCollection drawObjects;
        private readonly DrawObject drawObject;
        private readonly int newIndex;
        private int oldIndex;

        public ChangeOrderCommand(DrawObjectCollection drawObjects, DrawObject drawObject, int newIndex)
        {
            this.drawObjects = drawObjects;
            this.drawObject = drawObject;
            this.newIndex = newIndex;
        }

        public override void Do()
        {
            // This is taken again on every Do, so a redo records the place the object holds at
            // that moment. An object not in the collection gives -1, and MoveTo then leaves it
            // alone.
            this.oldIndex = this.drawObjects.IndexOf(this.drawObject);
            this.MoveTo(this.newIndex);
        }

        public override void Undo()
        {
            this.MoveTo(this.oldIndex);
        }

        private void MoveTo(int index)
        {
            if (this.drawObjects.IndexOf(this.drawObject) >= 0)
            {
                this.drawObjects.Remove(this.drawObject);
                // The index counts positions after removal and is clamped into 0..Count: in
                // [a,b,c,d], moving b to 3 gives [a,c,d,b], 9 also puts it last, and -2 puts it
                // first.
                this.drawObjects.Insert(Math.Max(0, Math.Min(index, this.drawObjects.Count)), this.drawObject);
            }
        }
    }
}
