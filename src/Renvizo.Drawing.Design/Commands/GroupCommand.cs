/*
 * Groups or ungroups top-level objects of the view's root collection, recording positions, child
 * lists and child matrices so that Undo can rebuild the prior tree. The selection is copied and
 * sorted by root index at construction. Undo reverses the step, restores the selection to the
 * original objects and clears the recorded state, which the next Do records anew.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>
    /// Group: the selected top-level objects become one plain collection in their place.
    /// Ungroup: a group's children take its place and keep where they stand.
    /// </summary>
    public class GroupCommand : Command
    {
        private readonly Viewer viewer;
        private readonly bool group;
        private readonly List<DrawObject> drawObjects;
        private readonly List<int> indexes = new List<int>();
        private readonly Dictionary<DrawObject, Matrix2d> matrices = new Dictionary<DrawObject, Matrix2d>();
        private readonly Dictionary<DrawObject, List<DrawObject>> members = new Dictionary<DrawObject, List<DrawObject>>();
        private DrawObjectCollection collection;

        public GroupCommand(Viewer viewer, SelectionCollection selection, bool group)
        {
            this.viewer = viewer;
            this.group = group;
            this.drawObjects = new List<DrawObject>(selection);
            DrawObjectCollection root = viewer.View.DrawObjects;
            // Sorting by root position lets Group take its insertion point from the first object,
            // and lets undo reinsert the objects in ascending order.
            this.drawObjects.Sort((first, second) => root.IndexOf(first).CompareTo(root.IndexOf(second)));
        }

        public override void Do()
        {
            if (this.group)
            {
                this.Group();
            }
            else
            {
                this.drawObjects.ForEach(this.Ungroup);
            }
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            DrawObjectCollection root = this.viewer.View.DrawObjects;
            if (this.group)
            {
                root.Remove(this.collection);
                foreach (DrawObject drawObject in new List<DrawObject>(this.collection))
                {
                    this.collection.Remove(drawObject);
                }
                // Ascending reinsertion restores each place: with [a,b,c,d,e] and b,d grouped,
                // indexes are [1,3], and undo turns [a,c,e] into [a,b,c,e] and then [a,b,c,d,e].
                for (int i = 0; i < this.drawObjects.Count; i++)
                {
                    root.Insert(this.indexes[i], this.drawObjects[i]);
                }
                this.viewer.View.Selection.DrawObjects = this.drawObjects;
            }
            else
            {
                // Groups are restored last first, since each ungroup shifted the indexes recorded
                // after it: [G1,a,G2] becomes [x,y,a,z] with indexes [0,3], and restoring G2 at 3
                // and then G1 at 0 gives [G1,a,G2].
                for (int i = this.drawObjects.Count - 1; i >= 0; i--)
                {
                    DrawObjectCollection group = (DrawObjectCollection)this.drawObjects[i];
                    foreach (DrawObject child in this.members[group])
                    {
                        root.Remove(child);
                        // Each child gets back the matrix it had inside the group, which undoes
                        // the world transform added in Ungroup.
                        child.SetMatrix(this.matrices[child]);
                        group.Add(child);
                    }
                    root.Insert(this.indexes[i], group);
                }
                this.viewer.View.Selection.DrawObjects = this.drawObjects;
            }
            this.indexes.Clear();
            this.matrices.Clear();
            this.members.Clear();
        }

        private void Group()
        {
            DrawObjectCollection root = this.viewer.View.DrawObjects;
            this.collection = new DrawObjectCollection() { Layer = this.viewer.View.CurrentLayer };
            foreach (DrawObject drawObject in this.drawObjects)
            {
                this.indexes.Add(root.IndexOf(drawObject));
            }
            // This is taken before any removal. Removing the first object and the later ones
            // leaves this index where the first object stood, so [a,b,c,d,e] with b,d grouped
            // becomes [a,G,c,e].
            int index = root.IndexOf(this.drawObjects[0]);
            foreach (DrawObject drawObject in this.drawObjects)
            {
                root.Remove(drawObject);
                this.collection.Add(drawObject);
            }
            root.Insert(index, this.collection);
            this.viewer.View.Selection.Clear();
            this.viewer.View.Selection.Add(this.collection);
        }

        private void Ungroup(DrawObject drawObject)
        {
            DrawObjectCollection root = this.viewer.View.DrawObjects;
            // Ungrouping requires every selected object to be a DrawObjectCollection; any other
            // object fails this cast.
            DrawObjectCollection group = (DrawObjectCollection)drawObject;
            int index = root.IndexOf(group);
            this.indexes.Add(index);
            root.Remove(group);
            Matrix2d groupMatrix = group.GetMatrix();
            this.members[group] = new List<DrawObject>(group);
            foreach (DrawObject child in this.members[group])
            {
                this.matrices[child] = child.GetMatrix();
                group.Remove(child);
                // Appending the group's matrix turns each child's matrix into a world one, so its
                // world position is unchanged after leaving the group.
                child.Transform(groupMatrix, MatrixOrder.Append);
                // Children fill consecutive places from the group's old index and keep their
                // order.
                root.Insert(index++, child);
                this.viewer.View.Selection.Add(child);
            }
        }
    }
}
