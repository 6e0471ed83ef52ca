/*
 * Provides the affine matrix used for model, world and device mapping, with the same element
 * layout as System.Drawing.Drawing2D.Matrix, which ToMatrix converts to. Translate, Scale, Rotate
 * and the one-argument Multiply all compose through Multiply with Prepend order, and so act on a
 * point before the transforms already in the matrix.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renvizo.Drawing
{
    /// <summary>
    /// A 2-D affine matrix (row vectors, as System.Drawing.Drawing2D.Matrix) whose operations
    /// prepend by default: the operation named last is applied to a point first.
    /// </summary>
    [Serializable]
    public class Matrix2d
    {
        /// <summary>
        /// Starts as the identity matrix; a point maps as x' = x·m11 + y·m21 + dx and y' = x·m12 +
        /// y·m22 + dy.
        /// </summary>
        private float m11 = 1, m12, m21, m22 = 1, dx, dy;

        public Matrix2d()
        {
        }

        public Matrix2d(float m11, float m12, float m21, float m22, float dx, float dy)
        {
            this.m11 = m11;
            this.m12 = m12;
            this.m21 = m21;
            this.m22 = m22;
            this.dx = dx;
            this.dy = dy;
        }

        public float[] Elements
        {
            get { return new float[] { this.m11, this.m12, this.m21, this.m22, this.dx, this.dy }; }
        }

        public void Translate(float offsetX, float offsetY)
        {
            this.Translate(offsetX, offsetY, MatrixOrder.Prepend);
        }

        public void Translate(float offsetX, float offsetY, MatrixOrder order)
        {
            this.Multiply(new Matrix2d(1, 0, 0, 1, offsetX, offsetY), order);
        }

        public void Scale(float scaleX, float scaleY)
        {
            this.Multiply(new Matrix2d(scaleX, 0, 0, scaleY, 0, 0), MatrixOrder.Prepend);
        }

        /// <summary>Rotates by an angle in degrees, clockwise on screen where y points down.</summary>
        public void Rotate(float angle)
        {
            // Example: a turn of 90 gives cos 0 and sin 1 after rounding, so (1,0) maps to (0,1),
            // which with y pointing down is clockwise.
            double radians = angle * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            // Exact quarter turns stay exact, so rotated rectangles keep whole coordinates.
            if (angle % 90 == 0)
            {
                cos = (float)Math.Round(cos);
                sin = (float)Math.Round(sin);
            }
            // Prepend makes the rotation act in the space the matrix maps from, about its origin.
            this.Multiply(new Matrix2d(cos, sin, -sin, cos, 0, 0), MatrixOrder.Prepend);
        }

        public void Multiply(Matrix2d matrix)
        {
            this.Multiply(matrix, MatrixOrder.Prepend);
        }

        public void Multiply(Matrix2d matrix, MatrixOrder order)
        {
            // Prepend computes matrix × this, so the argument acts on points first; Append
            // computes this × matrix. Example: for a translation by (10,0), prepending a scale of
            // 2 maps (1,0) to (12,0), while appending it would give (22,0).
            Matrix2d first = order == MatrixOrder.Prepend ? matrix : this;
            Matrix2d second = order == MatrixOrder.Prepend ? this : matrix;
            // All six results are computed into locals before any field is written, because first
            // or second is this object itself.
            float a11 = first.m11 * second.m11 + first.m12 * second.m21;
            float a12 = first.m11 * second.m12 + first.m12 * second.m22;
            float a21 = first.m21 * second.m11 + first.m22 * second.m21;
            float a22 = first.m21 * second.m12 + first.m22 * second.m22;
            float adx = first.dx * second.m11 + first.dy * second.m21 + second.dx;
            float ady = first.dx * second.m12 + first.dy * second.m22 + second.dy;
            this.m11 = a11;
            this.m12 = a12;
            this.m21 = a21;
            this.m22 = a22;
            this.dx = adx;
            this.dy = ady;
        }

        public void Invert()
        {
            // The inverse of the 2×2 part is its adjugate divided by the determinant; with a
            // determinant of 0 the divisions give infinite or NaN elements.
            float determinant = this.m11 * this.m22 - this.m12 * this.m21;
            float i11 = this.m22 / determinant;
            float i12 = -this.m12 / determinant;
            float i21 = -this.m21 / determinant;
            float i22 = this.m11 / determinant;
            // The new translation is the old one run backwards through the inverted 2×2 part.
            // Example: for a plain translation by (10,5) the result is (-10,-5).
            float idx = -(this.dx * i11 + this.dy * i21);
            float idy = -(this.dx * i12 + this.dy * i22);
            this.m11 = i11;
            this.m12 = i12;
            this.m21 = i21;
            this.m22 = i22;
            this.dx = idx;
            this.dy = idy;
        }

        public Matrix2d Clone()
        {
            return new Matrix2d(this.m11, this.m12, this.m21, this.m22, this.dx, this.dy);
        }

        public void TransformPoints(PointF[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                PointF p = points[i];
                // Overwrites the array in place.
                points[i] = new PointF(p.X * this.m11 + p.Y * this.m21 + this.dx, p.X * this.m12 + p.Y * this.m22 + this.dy);
            }
        }

        public Matrix ToMatrix()
        {
            // The caller owns the returned GDI+ Matrix and must dispose it, as Draw does with its
            // using block.
            return new Matrix(this.m11, this.m12, this.m21, this.m22, this.dx, this.dy);
        }
    }
}
