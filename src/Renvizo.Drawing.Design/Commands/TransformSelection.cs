/*
 * Keeps a copy of the selected objects, a clone of the matrix and each object's matrix at
 * construction. Do appends the matrix to every object's transform. Undo sets the stored matrices
 * back, which restores them exactly instead of applying an inverse. After either step, connections
 * are recomputed when that was requested.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Applies a world-space matrix to the objects selected when the command was made.</summary>
    public class TransformSelection : Command
    {
        private readonly Viewer viewer;
        private readonly List<DrawObject> drawObjects;
        private readonly Matrix2d matrix;
        private readonly List<Matrix2d> oldMatrices;
        private readonly SelectionCollection connected;

        /// <summary>With connect set, Do and Undo also join and end the moved objects' connections.</summary>
        public TransformSelection(Viewer viewer, SelectionCollection selection, Matrix2d matrix, bool connect = false)
        {
            this.viewer = viewer;
            this.drawObjects = new List<DrawObject>(selection);
            // The clone means later changes to the caller's matrix do not change what Do applies.
            this.matrix = matrix.Clone();
            this.oldMatrices = this.drawObjects.ConvertAll(drawObject => drawObject.GetMatrix());
            // The selection itself is kept, not a copy, so reconnecting uses whatever it holds
            // when Do or Undo runs.
            this.connected = connect ? selection : null;
        }

        public override void Do()
        {
            this.drawObjects.ForEach(drawObject => drawObject.Transform(this.matrix, MatrixOrder.Append));
            this.Reconnect();
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            for (int i = 0; i < this.drawObjects.Count; i++)
            {
                this.drawObjects[i].SetMatrix(this.oldMatrices[i]);
            }
            this.Reconnect();
            this.viewer.Invalidate();
        }

        private void Reconnect()
        {
            if (this.connected != null)
            {
                // Existing connections are ended before new ones are joined, at the positions the
                // objects have after the transform.
                this.viewer.DisconnectMovedTargets(this.connected);
                this.viewer.ConnectMovedTargets(this.connected);
            }
        }
    }
}
