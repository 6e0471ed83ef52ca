using System;
using System.IO;

namespace Renvizo.Drawing
{
    /// <summary>An image's encoded bytes (PNG, JPEG, BMP), kept in the drawing.</summary>
    [Serializable]
    public class Image
    {
        public Image(byte[] data)
        {
            this.Data = data;
        }

        public byte[] Data { get; private set; }

        public System.Drawing.Image ToBitmap()
        {
            return System.Drawing.Image.FromStream(new MemoryStream(this.Data));
        }
    }
}
