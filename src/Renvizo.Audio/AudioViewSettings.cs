/*
 * Decides which layers of an audio view are displayed, purely by layer name. A layer named for a
 * face, such as "Rear View", shows only when that face is selected. Its "Rear View Clearances"
 * layer also needs Clearances on, and a layer named "Metalwork" follows the Metalwork flag.
 * SetView and the Clearances setter reapply this to every layer of the view, while AudioView calls
 * Apply for each layer added. The CanView flags are only stored; SetView does not consult them.
 */
using System;
using Renvizo.Audio.Design;
using Renvizo.Drawing;

namespace Renvizo.Audio
{
    /// <summary>
    /// Which face of the equipment an audio view shows, with metalwork and clearances, and which
    /// faces the drawing was created with. Layers named for a face show only with that face.
    /// </summary>
    [Serializable]
    public class AudioViewSettings
    {
        /// <summary>
        /// The owning view, whose layers ApplyLayers walks on every change.
        /// </summary>
        private readonly AudioView view;
        private bool clearances;

        public AudioViewSettings(AudioView view, bool canViewFront, bool canViewRear, bool canViewSide, bool canViewPlan, bool canViewMetalwork, bool canViewClearances)
        {
            this.view = view;
            this.CanViewFront = canViewFront;
            this.CanViewRear = canViewRear;
            this.CanViewSide = canViewSide;
            this.CanViewPlan = canViewPlan;
            this.CanViewMetalwork = canViewMetalwork;
            this.CanViewClearances = canViewClearances;
        }

        public bool CanViewFront { get; private set; }

        public bool CanViewRear { get; private set; }

        public bool CanViewPlan { get; private set; }

        public bool CanViewSide { get; private set; }

        public bool CanViewMetalwork { get; private set; }

        public bool CanViewClearances { get; private set; }

        public ViewType ViewType { get; private set; }

        /// <summary>Gets whether the front is shown with its metalwork.</summary>
        public bool Metalwork { get; private set; }

        public bool Clearances
        {
            get { return this.clearances; }
            set
            {
                // The field is set before ApplyLayers, so Apply reads the new value.
                this.clearances = value;
                this.ApplyLayers();
            }
        }

        public bool IsFront()
        {
            return this.ViewType == ViewType.Front;
        }

        public bool IsRear()
        {
            return this.ViewType == ViewType.Rear;
        }

        public bool IsPlan()
        {
            return this.ViewType == ViewType.Plan;
        }

        public bool IsSide()
        {
            return this.ViewType == ViewType.Side;
        }

        public void ViewFront()
        {
            this.SetView(ViewType.Front, false);
        }

        public void ViewMetalwork()
        {
            this.SetView(ViewType.Front, true);
        }

        public void SetView(ViewType viewType, bool metalwork)
        {
            // Both values are set before the layers are reapplied, so one pass sees the whole new
            // state.
            this.ViewType = viewType;
            this.Metalwork = metalwork;
            this.ApplyLayers();
        }

        /// <summary>Shows or hides a layer named for a face; other layers are left alone.</summary>
        public void Apply(Layer layer)
        {
            foreach (ViewType viewType in Enum.GetValues(typeof(ViewType)))
            {
                // The name comes from the enum member's text: ViewType.Side gives "Side View" and
                // "Side View Clearances". Renaming a member changes which layers match.
                string name = viewType + " View";
                if (layer.Name == name)
                {
                    layer.Displayed = this.ViewType == viewType;
                }
                else if (layer.Name == name + " Clearances")
                {
                    layer.Displayed = this.ViewType == viewType && this.clearances;
                }
            }
            // The metalwork layer ignores the face. SetView(ViewType.Rear, true) would display it
            // alongside the rear layers.
            if (layer.Name == "Metalwork")
            {
                layer.Displayed = this.Metalwork;
            }
        }

        private void ApplyLayers()
        {
            foreach (Layer layer in this.view.Layers)
            {
                this.Apply(layer);
            }
        }
    }
}
