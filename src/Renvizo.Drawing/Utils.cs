using System;
using System.Drawing;

namespace Renvizo.Drawing
{
    public static class Utils
    {
        public static PointF TransformPoint(Matrix2d matrix, PointF point)
        {
            PointF[] points = new PointF[] { point };
            if (matrix != null)
            {
                matrix.TransformPoints(points);
            }
            return points[0];
        }

        /// <summary>The smallest upright rectangle holding the points.</summary>
        public static RectangleF Bounds(PointF[] points)
        {
            if (points.Length == 0)
            {
                return RectangleF.Empty;
            }
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointF point in points)
            {
                left = Math.Min(left, point.X);
                top = Math.Min(top, point.Y);
                right = Math.Max(right, point.X);
                bottom = Math.Max(bottom, point.Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>The union of two rectangles, where RectangleF.Empty adds nothing (a flat one, such as a line's, does).</summary>
        public static RectangleF Union(RectangleF first, RectangleF second)
        {
            if (first == RectangleF.Empty)
            {
                return second;
            }
            if (second == RectangleF.Empty)
            {
                return first;
            }
            return RectangleF.Union(first, second);
        }

        /// <summary>The world bounds of a model-space rectangle under a matrix.</summary>
        public static RectangleF TransformRectangle(Matrix2d matrix, RectangleF rectangle)
        {
            PointF[] corners = new PointF[]
            {
                new PointF(rectangle.Left, rectangle.Top), new PointF(rectangle.Right, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Bottom), new PointF(rectangle.Left, rectangle.Bottom)
            };
            matrix.TransformPoints(corners);
            return Bounds(corners);
        }

        public static float Distance(PointF first, PointF second)
        {
            float x = first.X - second.X;
            float y = first.Y - second.Y;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>The point of the segment from start to end nearest to point.</summary>
        public static PointF NearestPointOnSegment(PointF start, PointF end, PointF point)
        {
            float x = end.X - start.X;
            float y = end.Y - start.Y;
            float lengthSquared = x * x + y * y;
            if (lengthSquared == 0)
            {
                return start;
            }
            float t = Math.Max(0, Math.Min(1, ((point.X - start.X) * x + (point.Y - start.Y) * y) / lengthSquared));
            return new PointF(start.X + t * x, start.Y + t * y);
        }
    }
}
