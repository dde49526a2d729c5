namespace BRASATEC.Data
{
    /// <summary>
    /// Edits of the arrays the analysis models keep (attributes, levels).
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Replaces the array by one with item inserted at index; the later items move up.
        /// </summary>
        public static void Insert<T>(ref T[] array, int index, T item)
        {
            T[] source = array ?? new T[0];
            var result = new T[source.Length + 1];
            System.Array.Copy(source, 0, result, 0, index);
            result[index] = item;
            System.Array.Copy(source, index, result, index + 1, source.Length - index);
            array = result;
        }
    }
}
