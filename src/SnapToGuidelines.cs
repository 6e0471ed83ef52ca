/*
 * Snaps a dragged point onto the midpoint of a straight line on the layer named "Guide Lines".
 * Snap converts the current world point to device pixels and passes it to FindGuideline.
 * FindGuideline walks the drawing tree depth first and stops at the first guide line whose
 * midpoint falls inside the tolerance box. On a match, the snapped point receives the world-space
 * midpoint and the connector receives the line's parent; otherwise both ref arguments keep their
 * incoming values.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace Renvizo.Audio.Design
{
	/// <summary>Snaps points to the midpoints of guide lines.</summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class SnapToGuidelines : Renvizo.Drawing.Design.SnapBase
	{
		/// <summary>Initializes a new instance of the SnapToGuidelines class.</summary>
		public SnapToGuidelines(): base("Snap to Guidelines")
		{
		}

		/// <summary>
		/// Returns true at the first match. A collection's children are searched one by one before
		/// the collection itself is tested, so an earlier child wins over later ones.
		/// </summary>
		private static bool FindGuideline(Renvizo.Drawing.Design.Viewer viewer, Renvizo.Drawing.DrawObject tree, Renvizo.Drawing.DrawObject drawObject, Point currentDevice, ref PointF target, Drawing.Matrix2d currentTransform, Size attachSize, ref Renvizo.Drawing.DrawObject guideLine)
		{
			if (tree == null)
			{
				return false;
			}

			// Skipping the object being dragged keeps it from snapping to itself.
			if (tree == drawObject)
			{
				return false;
			}

			if (tree is Renvizo.Drawing.DrawObjectCollection)
			{
				Renvizo.Drawing.DrawObjectCollection collection = (Renvizo.Drawing.DrawObjectCollection)tree;
				foreach (Renvizo.Drawing.DrawObject child in collection)
				{
					if (FindGuideline(viewer, child, drawObject, currentDevice, ref target, currentTransform, attachSize, ref guideLine))
					{
						return true;
					}
				}
			}

			if (tree.Layer != null && tree.Layer.Name == "Guide Lines")
			{
				PointF start = PointF.Empty;
				PointF end = PointF.Empty;
				if (tree is Renvizo.Drawing.Line)
				{
					Renvizo.Drawing.Line line = (Renvizo.Drawing.Line)tree;
					start = line.StartPoint;
					end = line.EndPoint;
				}
				else
				{
					// A non-line object on the guide layer ends this branch with no match.
					return false;
				}

				start = Renvizo.Drawing.Utils.TransformPoint(tree.ModelToWorld, start);
				end = Renvizo.Drawing.Utils.TransformPoint(tree.ModelToWorld, end);

				// The midpoint is start plus half the difference; for example, start (0,0) and end
				// (40,20) give (20,10).
				PointF center = end;
				center.X -= start.X;
				center.Y -= start.Y;
				center.X /= 2.0F;
				center.Y /= 2.0F;
				center.X += start.X;
				center.Y += start.Y;

				PointF centerDeviceF = Renvizo.Drawing.Utils.TransformPoint(viewer.WorldToDevice, center);

				bool similar = false;
				if (attachSize.IsEmpty)
				{
					// With no tolerance, both coordinates are truncated toward zero and must equal
					// the pixel exactly.
					similar = (int)centerDeviceF.X == currentDevice.X && (int)centerDeviceF.Y == currentDevice.Y;
				}
				else
				{
					// The strict inequalities make the box open. With Snap's 10 by 10 size and a
					// midpoint at device X 100, X values 91 to 109 match but 110 does not.
					similar = centerDeviceF.X - attachSize.Width < currentDevice.X && centerDeviceF.X + attachSize.Width > currentDevice.X && centerDeviceF.Y - attachSize.Height < currentDevice.Y && centerDeviceF.Y + attachSize.Height > currentDevice.Y;
				}

				if (similar)
				{
					target = center;
					guideLine = tree.Parent;
					return true;
				}
			}

			return false;
		}

		/// <summary>Find snap point.</summary>
		/// <param name="viewer">Viewer to use.</param>
		/// <param name="movingDrawObject">Draw object being moved.</param>
		/// <param name="originalPoint">Original point.</param>
		/// <param name="currentPoint">Current point.</param>
		/// <param name="snappedPoint">Snapped point to modify if snapping is enabled.</param>
		/// <param name="connectorDrawObject">Draw object connected.</param>
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "handleNumber")]
		public override void Snap(Renvizo.Drawing.Design.Viewer viewer, Renvizo.Drawing.DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref Renvizo.Drawing.DrawObject connectorDrawObject)
		{
			if (viewer == null)
			{
				throw new ArgumentNullException(nameof(viewer));
			}

			if (this.Enabled)
			{
				Point currentDevice = Point.Round(Renvizo.Drawing.Utils.TransformPoint(viewer.WorldToDevice, currentPoint));

				FindGuideline(viewer, viewer.View.DrawObjects, movingDrawObject, currentDevice, ref snappedPoint, null, new Size(10, 10), ref connectorDrawObject);
			}
		}
	}
}
