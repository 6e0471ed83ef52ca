/*
 * Gives tools empty mouse, paint and cancel handlers to override, and converts points between
 * device and world space through the viewer's matrices. Snapping passes a world point to
 * viewer.SnapPoint. Before that, each dynamic snap that is off and has all its keys held is
 * switched on, and the finally block switches just those off again. A snap that was already on
 * stays on, and none is left on if snapping throws.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renvizo.Drawing.Design
{
    /// <summary>
    /// Shared tool plumbing: world points from mouse events, passed through the viewer's snaps,
    /// with dynamic snaps that are on while their keys are held.
    /// </summary>
    public abstract class ToolBase : ITool
    {
        /// <summary>
        /// Holds one key combination per snap; adding the same snap again replaces its keys.
        /// </summary>
        private readonly Dictionary<ISnap, Keys> dynamicSnaps = new Dictionary<ISnap, Keys>();

        /// <summary>Turns a snap on while the keys are held during this tool's moves.</summary>
        public void AddDynamicSnap(ISnap snap, Keys keys)
        {
            this.dynamicSnaps[snap] = keys;
        }

        public virtual void MouseDown(Viewer viewer, MouseEventArgs e)
        {
        }

        public virtual void MouseMove(Viewer viewer, MouseEventArgs e)
        {
        }

        public virtual void MouseUp(Viewer viewer, MouseEventArgs e)
        {
        }

        public virtual void MouseDoubleClick(Viewer viewer, MouseEventArgs e)
        {
        }

        public virtual void Paint(Viewer viewer, Graphics graphics)
        {
        }

        public virtual void Cancel(Viewer viewer)
        {
        }

        protected static PointF ToWorld(Viewer viewer, Point location)
        {
            return Utils.TransformPoint(viewer.DeviceToWorld, location);
        }

        protected static PointF ToDevice(Viewer viewer, PointF world)
        {
            return Utils.TransformPoint(viewer.WorldToDevice, world);
        }

        /// <summary>The world point of a mouse event after the snaps.</summary>
        protected PointF Snap(Viewer viewer, DrawObject movingDrawObject, PointF originalPoint, Point location)
        {
            DrawObject connector = null;
            return this.Snap(viewer, movingDrawObject, originalPoint, ToWorld(viewer, location), ref connector);
        }

        protected PointF Snap(Viewer viewer, DrawObject movingDrawObject, PointF originalPoint, PointF currentPoint, ref DrawObject connector)
        {
            List<ISnap> held = new List<ISnap>();
            foreach (KeyValuePair<ISnap, Keys> dynamicSnap in this.dynamicSnaps)
            {
                // All of the snap's keys must be held: with Shift and Control as its keys, holding
                // only Shift leaves it off.
                if (!dynamicSnap.Key.Enabled && (Control.ModifierKeys & dynamicSnap.Value) == dynamicSnap.Value)
                {
                    dynamicSnap.Key.Enabled = true;
                    held.Add(dynamicSnap.Key);
                }
            }
            try
            {
                // Handle 0 is passed on every call; the object the snaps connect to comes back
                // through the ref argument.
                return viewer.SnapPoint(movingDrawObject, 0, originalPoint, currentPoint, ref connector);
            }
            finally
            {
                held.ForEach(snap => snap.Enabled = false);
            }
        }
    }
}
