/*
 * Moves, turns or scales one draw object by a matrix given in world space. The constructor
 * rewrites that matrix into the space of the object's parent, so Do can append it to the object's
 * own matrix. Undo puts back the matrix the object had when the command was made.
 */
using System.Drawing.Drawing2D;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Applies a world-space matrix to one object, nested or not.</summary>
    public class TransformDrawObject : Command
    {
        private readonly Viewer viewer;
        private readonly DrawObject drawObject;
        private readonly Matrix2d matrix;
        private readonly Matrix2d oldMatrix;

        public TransformDrawObject(Viewer viewer, DrawObject drawObject, Matrix2d matrix)
        {
            this.viewer = viewer;
            this.drawObject = drawObject;
            // In the parent's space the matrix reads: to world, the matrix, back from world.
            this.matrix = drawObject.Parent.ModelToWorld;
            this.matrix.Multiply(matrix, MatrixOrder.Append);
            Matrix2d worldToParent = drawObject.Parent.ModelToWorld;
            worldToParent.Invert();
            this.matrix.Multiply(worldToParent, MatrixOrder.Append);
            // Undo sets this saved matrix instead of inverting the change, so it needs no inverse
            // and restores the exact earlier state.
            this.oldMatrix = drawObject.GetMatrix();
        }

        public override void Do()
        {
            this.drawObject.Transform(this.matrix, MatrixOrder.Append);
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            this.drawObject.SetMatrix(this.oldMatrix);
            this.viewer.Invalidate();
        }
    }
}
