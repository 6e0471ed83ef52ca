using System.Drawing.Drawing2D;
using Renvizo.Design;

namespace Renvizo.Drawing.Design.Commands
{
    /// <summary>Applies a matrix, in its parent's space, to one object.</summary>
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
            this.matrix = matrix.Clone();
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
