/*
 * Builds a print document for an AudioViewer, handing it to the base constructor and also keeping
 * it typed.
 */
namespace Renvizo.Audio.Design
{
    public class AudioPrintDocument : Renvizo.Drawing.Design.ViewerPrintDocument
    {
        /// <summary>
        /// Same object passed to the base constructor, kept here with its AudioViewer type.
        /// </summary>
        public AudioViewer AudioViewer;
        public AudioPrintDocument(AudioViewer audioViewer)
            : base(audioViewer)
        {
            this.AudioViewer = audioViewer;
        }
    }
}
