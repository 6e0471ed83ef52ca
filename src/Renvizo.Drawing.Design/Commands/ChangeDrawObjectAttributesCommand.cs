/*
 * Snapshots both the new attributes and the object's current extra data when the command is built.
 * Do and Undo each clear the object's collection and refill it with fresh copies of one snapshot.
 * Because Set copies again, the command's own lists never enter the collection, so later edits to
 * the collection cannot alter what a redo or undo writes back.
 */
using System.Collections.Generic;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Replaces an object's extra data with the attributes given; undo restores the old ones.</summary>
    public class ChangeDrawObjectAttributesCommand : Command
    {
        private readonly DrawObject drawObject;
        private readonly List<Attribute> attributes;
        private readonly List<Attribute> oldAttributes;

        public ChangeDrawObjectAttributesCommand(DrawObject drawObject, AttributeCollection attributes)
        {
            this.drawObject = drawObject;
            this.attributes = Copy(attributes);
            // The old data is taken here, not in Do, so undo restores the attributes as they were
            // when the command was made.
            this.oldAttributes = Copy(drawObject.ExtraDataCollection);
        }

        public override void Do()
        {
            Set(this.drawObject.ExtraDataCollection, this.attributes);
        }

        public override void Undo()
        {
            Set(this.drawObject.ExtraDataCollection, this.oldAttributes);
        }

        internal static List<Attribute> Copy(IEnumerable<Attribute> attributes)
        {
            List<Attribute> copy = new List<Attribute>();
            foreach (Attribute attribute in attributes)
            {
                copy.Add(new Attribute(attribute.Name, attribute.Value));
            }
            return copy;
        }

        internal static void Set(AttributeCollection target, List<Attribute> attributes)
        {
            target.Clear();
            Copy(attributes).ForEach(target.Add);
        }
    }
}
