using System.IO;
using System.IO.MemoryMappedFiles;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base class for serializers that support reading from and writing to 
    /// memory backed files.
    /// </summary>
    internal abstract class AMemoryBackedSerializer : IMemoryBackedSerializer
    {
        #region IMemoryBackedSerializer Members

        /// <summary>
        /// Derived classes supply all six members; the byte array, accessor and stream forms must
        /// round-trip with the matching Deserialize.
        /// </summary>
        public abstract byte[] Serialize();

        /// <summary>
        /// Returns a long, presumably the offset after writing, so sequential objects can share one
        /// view.
        /// </summary>
        public abstract long Serialize(MemoryMappedViewAccessor accessor, long offset);

        public abstract void Serialize(Stream stream);

        public abstract long Deserialize(byte[] buffer);

        /// <summary>
        /// Reads starting at offset and returns a long, as the accessor Serialize does.
        /// </summary>
        public abstract long Deserialize(MemoryMappedViewAccessor accessor, long offset);

        public abstract void Deserialize(Stream stream);

        #endregion
    }
}
