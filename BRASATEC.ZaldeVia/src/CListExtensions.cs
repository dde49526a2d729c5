/*
 * Adds list helpers: an in-place shuffle, index swaps, a string-list copy, versioned load and save
 * of IPersistant items through a CStudyFile, a stable sort and a fill. Shuffle, MoveUp and
 * MoveDown all go through Swap. Every StableSort overload passes a Comparison over the whole list
 * to MergeSort, which ends in InsertionSort. Load expects the layout Save writes: version 1, the
 * item count, then each item's data.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public static class CListExtensions
    {
        /// <summary>
        /// Walks from the end, swapping each slot with a random slot at or before it, so with a
        /// uniform r every order is equally likely.
        /// </summary>
        public static void Shuffle<T>(this IList<T> lst, Random r = null)
        {
            r = r ?? new Random();
            for (int i = lst.Count - 1; i >= 0; i--)
            {
                // Random.Next(i + 1) returns 0..i, so i itself may be picked. At i = 0 it returns
                // 0 and the swap is a no-op.
                int j = r.Next(i + 1);
                lst.Swap(i, j);
            }
        }

        public static void MoveDown<T>(this IList<T> lst, int lIndex)
        {
            // Throws on the last item (ArgumentOutOfRangeException for a list, IndexOutOfRangeException
            // for an array); MoveUp likewise throws on the first.
            Swap(lst, lIndex, lIndex + 1);
        }
        public static void MoveUp<T>(this IList<T> lst, int lIndex)
        {
            Swap(lst, lIndex, lIndex - 1);
        }
        /// <summary>
        /// Equal indexes leave the list unchanged.
        /// </summary>
        public static void Swap<T>(this IList<T> lst, int lIndex1, int lIndex2)
        {
            T temp = lst[lIndex2];
            lst[lIndex2] = lst[lIndex1];
            lst[lIndex1] = temp;
        }
        /// <summary>
        /// The copy holds the same strings, so adding or removing items on either list leaves the
        /// other unchanged.
        /// </summary>
        public static List<string> Clone(this List<string> lst)
        {
            return new List<string>(lst);
        }

        /// <summary>
        /// Appends to what lst already holds. Each item is made with new T() and then reads its own
        /// data from the stream.
        /// </summary>
        public static void Load<T>(this List<T> lst, CStudyFile oStudyFile) where T : IPersistant, new()
        {
            int lVersion = oStudyFile.Stream.ReadLineLong();

            if (lVersion != 1)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            int lNumItems = oStudyFile.Stream.ReadLineLong();

            for (int i = 0; i < lNumItems; i++)
            {
                IPersistant obj = new T();
                obj.Load(oStudyFile);

                lst.Add((T)obj);
            }
        }

        /// <summary>
        /// Items are written in list order, so Load returns them in that order.
        /// </summary>
        public static void Save<T>(this List<T> lst, CStudyFile oStudyFile) where T : IPersistant
        {
            oStudyFile.Stream.WriteLineLong(1);

            oStudyFile.Stream.WriteLineLong(lst.Count);
            foreach (T item in lst)
            {
                item.Save(oStudyFile);
            }
        }

        public static void StableSort<T>(this List<T> lst) where T : IComparable
        {
            lst.StableSort(delegate(T x, T y) { return x.CompareTo(y); });
        }

        public static void StableSort<T>(this List<T> lst, Comparer<T> comparer)
        {
            MergeSort(0, lst.Count, lst, comparer.Compare);
        }
        public static void StableSort<T>(this List<T> lst, Comparison<T> comparison)
        {
            MergeSort(0, lst.Count, lst, comparison);
        }

        private static void MergeSort<T>(int iFrom, int iTo, List<T> data, Comparison<T> comparison)
        {
            int NUMITEMS = iTo - iFrom;

            // For 40 items from 0, middle is 20 and each half goes straight to InsertionSort. The
            // final InsertionSort over 0..40 then merges them, each right-half item moving left
            // only past greater ones.
            if (NUMITEMS < 32)
            {
                InsertionSort(iFrom, iTo, data, comparison);
            }
            else if (iFrom < iTo)
            {
                int middle = (iFrom + iTo) >> 1;

                MergeSort(iFrom, middle, data, comparison);
                MergeSort(middle, iTo, data, comparison);
                InsertionSort(iFrom, iTo, data, comparison);
            }
        }
        private static void InsertionSort<T>(int from, int to, List<T> data, Comparison<T> comparison)
        {
            for (int index = from + 1; index < to; index++)
            {
                // Swaps only while the left neighbour compares as greater than 0, so equal items never
                // swap and keep their order.
                for (int index2 = index; index2 > 0 && comparison(data[index2 - 1], data[index2]) > 0; index2--)
                {
                    data.Swap(index2, index2 - 1);
                }
            }
        }

        public static void Fill<T>(this List<T> lst, T value, int iCount = 0)
        {
            // The count is read once, so an empty list created with capacity 10 and called with
            // iCount 0 gets 10 copies of value.
            iCount = iCount == 0 ? lst.Capacity : iCount;
            for (int i = 0; i < iCount; i++)
            {
                lst.Add(value);
            }
        }        
    }
}
