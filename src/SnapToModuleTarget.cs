using System;
using System.ComponentModel.Design;
using System.Drawing;

using Renvizo;
using Renvizo.Drawing;
using Renvizo.Drawing.Design;
using Renvizo.Project;
using Renvizo.Project.Design;
using Renvizo.Serialization;

namespace Renvizo.Audio.Design {
	/// <summary>
	/// Snaps points to the module targets of a drawing.
	/// </summary>
	public class SnapToModuleTarget : SnapBase {
		/// <summary>
		/// Initializes a new instance of the SnapToModuleTarget class.
		/// </summary>
		public SnapToModuleTarget() : base("Snap to Module Target") {
		}

		/// <summary>
		/// Checks whether the moving draw object connects to a module target.
		/// </summary>
		/// <param name="viewer">The viewer.</param>
		/// <param name="movingDrawObject">The moving draw object.</param>
		/// <param name="currentPoint">The current point.</param>
		/// <param name="snappedPoint">The snapped point.</param>
		/// <param name="attachSize">The attach size.</param>
		/// <param name="connectorDrawObject">The connector draw object.</param>
		public static void CheckForConnection(Viewer viewer, DrawObject movingDrawObject, PointF currentPoint, out PointF snappedPoint, Size attachSize, ref DrawObject connectorDrawObject) {
			if (viewer == null) throw new ArgumentNullException("viewer");

			// Defaults to the unsnapped point so the out value is set even when nothing matches or
			// the object is not a product instance.
			snappedPoint = currentPoint;

			if (movingDrawObject is ProductInstanceDrawObjectCollection) {
				// Matching is done in device pixels, so the world point is rounded to whole pixels
				// first.
				Point currentDevice = Point.Round(Renvizo.Drawing.Utils.TransformPoint(viewer.WorldToDevice, currentPoint));

				FindModuleTarget(viewer, viewer.View.DrawObjects, movingDrawObject, currentDevice, ref snappedPoint, null, attachSize, ref connectorDrawObject);
			}
		}


		/// <summary>
		/// Finds the module target.
		/// </summary>
		/// <param name="viewer">The viewer.</param>
		/// <param name="tree">The tree.</param>
		/// <param name="drawObject">The draw object.</param>
		/// <param name="currentDevice">The current device.</param>
		/// <param name="target">The target.</param>
		/// <param name="currentTransform">The current transform.</param>
		/// <returns></returns>
		private static bool FindModuleTarget(Renvizo.Drawing.Design.Viewer viewer, Renvizo.Drawing.DrawObject tree, Renvizo.Drawing.DrawObject drawObject, Point currentDevice, ref PointF target, Renvizo.Drawing.Matrix2d currentTransform, Size attachSize, ref DrawObject moduleTarget) {

			if (tree == null) return false;

			// The moving object is skipped, along with all its children, so it never snaps onto
			// its own targets.
			if (object.ReferenceEquals(tree, drawObject)) return false;

			DrawObjectCollection group = tree as DrawObjectCollection;
			if (group != null) {

				foreach (DrawObject childDrawObject in group) {
					// Children are searched depth first and the first match wins; later siblings
					// are not examined.
					if (FindModuleTarget(viewer, childDrawObject, drawObject, currentDevice, ref target, currentTransform, attachSize, ref moduleTarget)) return true;
				}
			}

			if (tree.Layer != null) {
				// Both spellings of the layer name are accepted; any other name, or a null layer,
				// is never a target.
				if (tree.Layer.Name == "Module Targets" || tree.Layer.Name == "ModuleTargets") {

					PointF startPoint = PointF.Empty;
					PointF endPoint = PointF.Empty;

					Line line = tree as Line;
					if (line != null) {
						startPoint = line.StartPoint;
						endPoint = line.EndPoint;
					}
					else {
						// Only Line objects on a target layer can match; other shapes end the
						// check for this object.
						return false;
					}

					// Verticality is tested in model space with exact float equality, before the
					// world transform is applied.
					if (endPoint.X == startPoint.X) {
						startPoint = Renvizo.Drawing.Utils.TransformPoint(tree.ModelToWorld, startPoint);
						endPoint = Renvizo.Drawing.Utils.TransformPoint(tree.ModelToWorld, endPoint);

						// Midpoint as start plus half the difference, e.g. start (10,0) and end
						// (10,40) give (10,20).
						PointF center = endPoint;
						center.X -= startPoint.X;
						center.Y -= startPoint.Y;
						center.X /= 2f;
						center.Y /= 2f;
						center.X += startPoint.X;
						center.Y += startPoint.Y;

						PointF deviceCenter = Renvizo.Drawing.Utils.TransformPoint(viewer.WorldToDevice, center);

						bool targetFound = false;
						// An empty attach size demands that the truncated device centre equals the
						// rounded cursor pixel exactly.
						if (attachSize.IsEmpty) {
							targetFound = (int)deviceCenter.X == currentDevice.X && (int)deviceCenter.Y == currentDevice.Y;
						}
						else {
							// Strict bounds: with 10x10 the cursor must lie within 9 pixels of the
							// centre on each axis.
							targetFound = deviceCenter.X - attachSize.Width < currentDevice.X && deviceCenter.X + attachSize.Width > currentDevice.X &&
								deviceCenter.Y - attachSize.Height < currentDevice.Y && deviceCenter.Y + attachSize.Height > currentDevice.Y;
						}

						if (targetFound) {
							target = center;

							// The line's parent, not the line, is reported as the connection
							// target; it may be null.
							moduleTarget = tree.Parent;

							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Snaps the specified viewer.
		/// </summary>
		/// <param name="viewer">The viewer.</param>
		/// <param name="movingDrawObject">The moving draw object.</param>
		/// <param name="handleNumber">The handle number.</param>
		/// <param name="originalPoint">The original point.</param>
		/// <param name="currentPoint">The current point.</param>
		/// <param name="snappedPoint">The snapped point.</param>
		/// <param name="connectorDrawObject">The connector draw object.</param>
		public override void Snap(Viewer viewer, DrawObject movingDrawObject, int handleNumber, PointF originalPoint, PointF currentPoint, ref PointF snappedPoint, ref DrawObject connectorDrawObject) {
			if (viewer == null) throw new ArgumentNullException("viewer");

			// Only snap if enabled
			if (base.Enabled) {
				Point currentDevice = Point.Round(Renvizo.Drawing.Utils.TransformPoint(viewer.WorldToDevice, currentPoint));

				// Snapping here always uses a fixed 10x10 pixel tolerance, unlike
				// CheckForConnection, which takes it from the caller.
				FindModuleTarget(viewer, viewer.View.DrawObjects, movingDrawObject, currentDevice, ref snappedPoint, null, new Size(10, 10), ref connectorDrawObject);
			}
		}
	}
}
