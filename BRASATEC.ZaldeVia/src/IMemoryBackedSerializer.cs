using System.IO;
using System.IO.MemoryMappedFiles;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Defines methods for serializing an object to a byte buffer.
    /// </summary>
    /// <remarks>You *should* use the faster methods that
    /// are backed by memory-mapped files if possible.</remarks>
    public interface IMemoryBackedSerializer
    {
        // The natural way to serialize to a block of memory
        byte[] Serialize();

        // Here for memory-mapped files
        long Serialize(MemoryMappedViewAccessor accessor, long offset);

        // Streaming serialization
        void Serialize(Stream stream);

        // The natural way to serialize
        long Deserialize(byte[] buffer);

        // Here for memory-mapped files
        long Deserialize(MemoryMappedViewAccessor accessor, long offset);

        // Streaming deserialization
        void Deserialize(Stream stream);
    }
}
