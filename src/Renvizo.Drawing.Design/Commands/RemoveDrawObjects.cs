using System.Collections.Generic;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Removes the objects selected when the command was made; undo puts them back in place.</summary>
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
        }

        public override void Do()
        {
            this.parents.Clear();
            this.indexes.Clear();
            foreach (DrawObject drawObject in this.drawObjects)
            {
                DrawObjectCollection parent = drawObject.Parent as DrawObjectCollection;
                this.parents.Add(parent);
                this.indexes.Add(parent == null ? -1 : parent.IndexOf(drawObject));
                if (parent != null)
                {
                    parent.Remove(drawObject);
                }
                this.viewer.View.Selection.Remove(drawObject);
            }
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            for (int i = this.drawObjects.Count - 1; i >= 0; i--)
            {
                if (this.parents[i] != null)
                {
                    this.parents[i].Insert(this.indexes[i], this.drawObjects[i]);
                }
            }
            this.viewer.Invalidate();
        }
    }
}
