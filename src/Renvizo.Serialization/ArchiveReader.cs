using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Renvizo.Serialization
{
    /// <summary>Reads an archive: the binary image of an object graph.</summary>
    public class ArchiveReader
    {
        private readonly Stream stream;

        public ArchiveReader(Stream stream)
        {
            this.stream = stream;
        }

        public object Load()
        {
            return new BinaryFormatter().Deserialize(this.stream);
        }
    }
}
