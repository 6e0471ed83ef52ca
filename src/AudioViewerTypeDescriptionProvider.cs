using Renvizo.Design;

namespace Renvizo.Audio.Design
{
    /// <summary>Shows an audio viewer in the property grid as its WrappedAudioViewer.</summary>
    public class AudioViewerTypeDescriptionProvider : WrapperTypeDescriptionProvider
    {
        protected override object CreateWrapper(object instance)
        {
            return new WrappedAudioViewer((AudioViewer)instance);
        }
    }
}
