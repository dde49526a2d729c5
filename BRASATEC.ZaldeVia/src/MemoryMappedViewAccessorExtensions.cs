using System.IO.MemoryMappedFiles;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Whole-array reads and writes at a position of a memory-mapped view, as the memory-backed lists and
    /// tables store their serialized items.
    /// </summary>
    public static class MemoryMappedViewAccessorExtensions
    {
        /// <summary>
        /// Fills abBuffer from the view, starting at lPosition.
        /// </summary>
        public static void Read(this MemoryMappedViewAccessor oAccessor, long lPosition, byte[] abBuffer)
        {
            oAccessor.ReadArray(lPosition, abBuffer, 0, abBuffer.Length);
        }

        /// <summary>
        /// Writes all of abData into the view, starting at lPosition.
        /// </summary>
        public static void Write(this MemoryMappedViewAccessor oAccessor, long lPosition, byte[] abData)
        {
            oAccessor.WriteArray(lPosition, abData, 0, abData.Length);
        }
    }
}
