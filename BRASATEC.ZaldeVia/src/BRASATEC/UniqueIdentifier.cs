using System;

namespace BRASATEC
{
    public static class UniqueIdentifier
    {
        /// <summary>
        /// A new name that no other call returns, e.g. for a memory-mapped file.
        /// </summary>
        public static string Generate()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
