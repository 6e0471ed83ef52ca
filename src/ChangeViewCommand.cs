/*
 * Switches an audio viewer between faces as an undoable command. The constructor reads the view's
 * settings and records the current face and metalwork flag, so undo returns to the state at
 * construction time, not at the time Do runs. Do sets the new face with metalwork off; Undo
 * restores both old values. Each of them repaints the viewer.
 */
using Renvizo.Audio;
using Renvizo.Design;

namespace Renvizo.Audio.Design
{
    /// <summary>Switches the face an audio viewer shows; undo returns to the face shown before.</summary>
    public class ChangeViewCommand : Command
    {
        private readonly AudioViewer viewer;
        private readonly AudioViewSettings settings;
        private readonly ViewType viewType;
        private readonly ViewType oldViewType;
        private readonly bool oldMetalwork;

        public ChangeViewCommand(AudioViewer viewer, ViewType viewType)
        {
            this.viewer = viewer;
            this.settings = viewer.AudioView.Audio;
            this.viewType = viewType;
            // The old values are read here, so a change made between construction and Do is
            // overwritten by Undo.
            this.oldViewType = this.settings.ViewType;
            this.oldMetalwork = this.settings.Metalwork;
        }

        /// <summary>Whether doing the command would show another face.</summary>
        public bool IsViewChanging()
        {
            // Example: from Front with metalwork to Front, the face is the same but Do clears
            // metalwork, so the result is true.
            return this.oldViewType != this.viewType || this.oldMetalwork;
        }

        public override void Do()
        {
            this.settings.SetView(this.viewType, false);
            this.viewer.Invalidate();
        }

        public override void Undo()
        {
            this.settings.SetView(this.oldViewType, this.oldMetalwork);
            this.viewer.Invalidate();
        }
    }
}
