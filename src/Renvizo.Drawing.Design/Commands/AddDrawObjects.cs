/*
 * Undoable insertion of a fixed list of draw objects. Do appends them in order to the view's
 * drawing and optionally makes them the whole selection. Undo removes each one from both the
 * drawing and the selection, and both redraw the viewer.
 */
using System.Collections.Generic;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Adds objects to the top of the view's drawing, selecting them when asked.</summary>
    public class AddDrawObjects : Command
    {
        private readonly Viewer viewer;
        private readonly List<DrawObject> drawObjects;
        private readonly bool select;

        public AddDrawObjects(Viewer viewer, SelectionCollection selection, bool select)
        {
            this.viewer = viewer;
            // Copied from the selection at construction, so later selection changes do not change
            // what Do and Undo act on.
            this.drawObjects = new List<DrawObject>(selection);
            this.select = select;
        }

        public override void Do()
        {
            DrawingView view = this.viewer.View;
            this.drawObjects.ForEach(view.DrawObjects.Add);
            if (this.select)
            {
                view.Selection.DrawObjects = this.drawObjects;
            }
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            DrawingView view = this.viewer.View;
            foreach (DrawObject drawObject in this.drawObjects)
            {
                view.DrawObjects.Remove(drawObject);
                view.Selection.Remove(drawObject);
            }
            this.viewer.Invalidate();
        }
    }
}
