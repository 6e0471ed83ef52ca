using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Renvizo.Serialization
{
    /// <summary>Writes an object graph as an archive that ArchiveReader reads.</summary>
    public class ArchiveWriter
    {
        private readonly Stream stream;

        public ArchiveWriter(Stream stream)
        {
            this.stream = stream;
        }

        public void Save(object graph)
        {
            new BinaryFormatter().Serialize(this.stream, graph);
        }

        public static byte[] ToBytes(object graph)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                new ArchiveWriter(memoryStream).Save(graph);
                return memoryStream.ToArray();
            }
        }
    }
}
