/*
 * Extends a drawing view with a title, an environment, page settings and a dirty flag, and owns
 * the AudioViewSettings that decide which layers are shown. The constructor creates those settings
 * and then calls the same hook that runs after deserialization. That hook subscribes the settings'
 * Apply to LayerAdded, so every layer added later is shown or hidden to match the current face.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.Serialization;
using Renvizo.Drawing;

namespace Renvizo.Audio
{
    /// <summary>An audio-system drawing: a drawing view with a title, an environment, page settings and its view state.</summary>
    [Serializable]
    public class AudioView : DrawingView
    {
        /// <summary>
        /// Page settings are not serialized, so after deserialization this field is null until a
        /// caller sets it.
        /// </summary>
        [NonSerialized]
        private PageSettings pageSettings;

        public AudioView(bool canViewFront = true, bool canViewRear = true, bool canViewSide = true, bool canViewPlan = true, bool canViewMetalwork = true, bool canViewClearances = true)
        {
            this.Audio = new AudioViewSettings(this, canViewFront, canViewRear, canViewSide, canViewPlan, canViewMetalwork, canViewClearances);
            // Audio must be assigned before this call, because the handler is Audio.Apply, which
            // is bound to this settings instance.
            this.OnDeserialized(default(StreamingContext));
        }

        public string Title { get; set; }

        public Renvizo.Project.Environment Environment { get; set; }

        public PageSettings PageSettings
        {
            get { return this.pageSettings; }
            set { this.pageSettings = value; }
        }

        public bool Dirty { get; set; }

        public AudioViewSettings Audio { get; private set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Runs once per construction or deserialization. A second call would subscribe Apply
            // twice.
            this.Layers.LayerAdded += this.Audio.Apply;
        }
    }
}
