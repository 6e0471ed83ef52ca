using System.Collections.Generic;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Removes the objects selected when the command was made; undo puts them back in their places then.</summary>
    public class RemoveDrawObjects : Command
    {
        private readonly Viewer viewer;
        private readonly List<DrawObject> drawObjects;
        private readonly List<DrawObjectCollection> parents = new List<DrawObjectCollection>();
        private readonly List<int> indexes = new List<int>();

        public RemoveDrawObjects(Viewer viewer, SelectionCollection selection)
        {
            this.viewer = viewer;
            this.drawObjects = new List<DrawObject>(selection);
            // The places are taken now, in drawing order, since a handler may take an object off
            // before Do runs (AudioViewer's Delete announces removed product instances first).
            this.drawObjects.Sort((first, second) => IndexOf(first).CompareTo(IndexOf(second)));
            foreach (DrawObject drawObject in this.drawObjects)
            {
                this.parents.Add(drawObject.Parent as DrawObjectCollection);
                this.indexes.Add(IndexOf(drawObject));
            }
        }

        public override void Do()
        {
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                if (this.parents[i] != null)
                {
                    this.parents[i].Remove(this.drawObjects[i]);
                }
            }
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                if (this.parents[i] != null)
                {
                    this.parents[i].Insert(this.indexes[i], this.drawObjects[i]);
                }
            }
            this.viewer.Invalidate();
        }

        private static int IndexOf(DrawObject drawObject)
        {
            DrawObjectCollection parent = drawObject.Parent as DrawObjectCollection;
            return parent == null ? -1 : parent.IndexOf(drawObject);
        }
    }
}
