using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A stable, adaptive, iterative mergesort that requires far fewer than
    /// n lg(n) comparisons when running on partially sorted arrays
    /// It is modification of Java implementation (java.util.TimSort).
    ///
    /// If len == 0, nothing happens.
    /// </summary>
    /// <typeparam name="T">Type of array elements.</typeparam>
    internal class CTimSort<T> where T : IComparable
    {
        /// <summary>
        /// Arrays shorter than this size will be sorted using binary insertion sort.
        /// </summary>
        private const int MinMerge = 32;

        /// <summary>
        /// When we get into galloping mode, we are likely to have size of at 
        /// least 7
        /// </summary>
        private const int MinGallop = 7;

        /// <summary>
        /// Initial length of tmp storage array.
        /// </summary>
        private const int InitialTmpStorageLength = 256;

        /// <summary>
        /// Savec reference to original array to sort.
        /// </summary>
        private readonly T[] m_array;

        /// <summary>
        /// Minimum gallop size.
        /// </summary>
        private int m_minGallop = MinGallop;

        /// <summary>
        /// Temporary array to perform inplase operations.
        /// </summary>
        private T[] m_tmp;

        /// <summary>
        /// Comparison function.
        /// </summary>
        private readonly Comparison<T> m_comparison;

        /// <summary>
        /// Size of internal stack.
        /// </summary>
        private int m_stackSize = 0;

        /// <summary>
        /// Run base values.
        /// </summary>
        private readonly int[] m_runBase;

        /// <summary>
        /// Run lengths.
        /// </summary>
        private readonly int[] m_runLength;

        /// <summary>
        /// Initializes a new instance of the TimSort<T> class.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="comparison">Comparison method.</param>
        private CTimSort(T[] array, Comparison<T> comparison)
        {
            m_array = array;
            m_comparison = comparison;

            // Allocate temp storage (which may be increased later if necessary
            int nArrayLength = array.Length;
            // The merge copies only the smaller of two runs, which is never more than half the
            // array. For example, 300 elements give 150 slots, and 1000 elements give 256.
            // EnsureCapacity grows the buffer later if needed.
            m_tmp = new T[nArrayLength < 2 * InitialTmpStorageLength ? nArrayLength >> 1 : InitialTmpStorageLength];
            {
                // The stack invariants make run lengths grow at least as fast as Fibonacci
                // numbers, so the number of pending runs is logarithmic in the length. These
                // thresholds size the stack from the array length.
                int nStackLength =
                    nArrayLength < 120 ? 5 :
                    nArrayLength < 1542 ? 10 :
                    nArrayLength < 119151 ? 19 : 40;

                // The stack is for pending runs, which start at run_base[i] and
                // run for run_len[i] length
                m_runBase = new int[nStackLength];
                m_runLength = new int[nStackLength];
            }
        }

        /// <summary>
        /// Pushes the specified run onto the pending-run stack.
        /// </summary>
        /// <param name="runBase">Index of the first element in the run.</param>
        /// <param name="runLength"> Index of the last element in the run.</param>
        private void PushRun(int runBase, int runLength)
        {
            // Runs are pushed in array order, so run i+1 always starts where run i ends. MergeAt
            // relies on this.
            m_runBase[m_stackSize] = runBase;
            m_runLength[m_stackSize] = runLength;
            m_stackSize++;
        }

        /// <summary>
        /// Examines the stack of runs waiting to be merged and merges adjacent runs
        /// until the stack invariants are reestablished:
        /// 1. len[-3] > len[-2] + len[-1]
        /// 2. len[-2] > len[-1]
        /// </summary>
        /// <seealso cref="http://envisage-project.eu/timsort-specification-and-verification/">TimSort verification paper 
        /// explains the rationale behind these invariants.</seealso>
        private void MergeCollapse()
        {
            while (m_stackSize > 1)
            {
                int n = m_stackSize - 2;
                // Invariant 1 fails, so the middle run is merged with its smaller neighbour. For
                // example, lengths 30, 20, 25 merge 20 and 25 into 30, 45, and then, with
                // invariant 2 failing, into 75. Lengths 10, 20, 25 merge 10 and 20 first.
                if (n > 0 && m_runLength[n - 1] <= m_runLength[n] + m_runLength[n + 1])
                {
                    if (m_runLength[n - 1] < m_runLength[n + 1])
                    {
                        n--;
                    }
                    MergeAt(n);
                }
                else if (m_runLength[n] <= m_runLength[n + 1])
                {
                    MergeAt(n);
                }
                else
                {
                    break; // Invariant is established
                }
            }
        }

        /// <summary>
        /// Merges all runs on the stack until only one remains. This method is 
        /// called once, to complete the sort.
        /// </summary>
        private void MergeForceCollapse()
        {
            while (m_stackSize > 1)
            {
                int n = m_stackSize - 2;
                // Uses the same neighbour choice as MergeCollapse, but merges unconditionally
                // until one run covers the whole range.
                if (n > 0 && m_runLength[n - 1] < m_runLength[n + 1])
                {
                    n--;
                }
                MergeAt(n);
            }
        }

        /// <summary>
        /// Merges the two runs at stack indices i and i+1. Run i must be
        /// the penultimate or antepenultimate run on the stack. In other words,
        /// i must be equal to m_stackSize-2 or m_stackSize-3.
        /// </summary>
        /// <param name="i">Stuck index.</param>
        private void MergeAt(int i)
        {
            // Pop values
            int base1 = m_runBase[i];
            int length1 = m_runLength[i];
            int base2 = m_runBase[i + 1];
            int length2 = m_runLength[i + 1];

            // Record the length of the combined runs
            m_runLength[i] = length1 + length2;

            // If temp[i+2] existed, relocate it to temp[i+1]
            if (i == m_stackSize - 3)
            {
                // When merging the third-from-top pair, the top run moves down one slot so the
                // stack stays contiguous.
                m_runBase[i + 1] = m_runBase[i + 2];
                m_runLength[i + 1] = m_runLength[i + 2];
            }

            // We decrement the size after poping i & i+1 elements
            m_stackSize--;

            // Find where the first element of run2 goes in run1. Assume that elements in runs are above it
            int nStartIndex = GallopRight(m_array[base2], m_array, base1, length1, 0, m_comparison);
            // Elements of run1 that are <= the first element of run2 are already in their final
            // place. GallopRight counts them and keeps ties ahead of run2, which preserves
            // stability. For example, run1 [1,2,5,7] and run2 starting with 3 skip 2 elements.
            base1 += nStartIndex;
            length1 -= nStartIndex;
            if (length1 == 0)
            {
                return;
            }

            // Find where the last element in the run1 goes in run2. Assume that elements in runs are above it.
            length2 = GallopLeft(
                m_array[base1 + length1 - 1],
                m_array,
                base2,
                length2,
                length2 - 1,
                m_comparison);

            // Only the run2 elements smaller than run1's last element need to move. The rest are
            // already in place, and GallopLeft leaves equal ones after run1's last element.
            if (length2 == 0)
            {
                return;
            }

            // Merge
            if (length1 <= length2)
            {
                // Merge in the direction that copies the shorter run into tmp.
                MergeLow(base1, length1, base2, length2);
            }
            else
            {
                MergeHigh(base1, length1, base2, length2);
            }
        }

        /// <summary>
        /// Merge low elements of the runs.
        /// </summary>
        /// <param name="base1">Base index of the first run.</param>
        /// <param name="length1">Length of the fist run.</param>
        /// <param name="base2">Start index of the second run.</param>
        /// <param name="length2">Length of the second run.</param>
        private void MergeLow(int base1, int length1, int base2, int length2)
        {
            T[] array = m_array;

            // Copy first run into temp array
            T[] tmp = EnsureCapacity(length1);
            // Run1 moves to tmp, so dest can never overtake cursor2. It trails cursor2 by the
            // number of run1 elements still in tmp.
            Array.Copy(array, base1, tmp, 0, length1);

            int cursor1 = 0;
            // Indexes int the tmp array
            int cursor2 = base2; // Indexes int the arrayay
            int dest = base1; // Indexes int the arrayay

            // Move first element of second run and deal with degenerate cases
            array[dest++] = array[cursor2++];
            // After trimming in MergeAt, run2's first element is smaller than all of run1, so it
            // goes first without a comparison.
            if (--length2 == 0)
            {
                Array.Copy(tmp, cursor1, array, dest, length1);
                return;
            }
            // A lone run1 element is larger than all of run2, so run2 slides down and that element
            // goes last.
            if (length1 == 1)
            {
                Array.Copy(array, cursor2, array, dest, length2);
                array[dest + length2] = tmp[cursor1];
                return;
            }

            Comparison<T> comparison = m_comparison;
            int minGallop = m_minGallop;

            while (true)
            {
                int count1 = 0;
                int count2 = 0;

                do
                {
                    // Strict < takes from run2 only when it is strictly smaller. Ties take run1
                    // first, which keeps the sort stable.
                    if (comparison(array[cursor2], tmp[cursor1]) < 0)
                    {
                        array[dest++] = array[cursor2++];
                        count2++;
                        count1 = 0;
                        if (--length2 == 0)
                        {
                            goto outer;
                        }
                    }
                    else
                    {
                        array[dest++] = tmp[cursor1++];
                        count1++;
                        count2 = 0;
                        // Stops at 1, not 0, because run1's last element is known to belong after
                        // everything left in run2.
                        if (--length1 == 1)
                        {
                            goto outer;
                        }
                    }
                }
                while ((count1 | count2) < minGallop);

                // One side has won minGallop times in a row. Exponential search now copies whole
                // blocks instead of one element per comparison.
                do
                {
                    count1 = GallopRight(array[cursor2], tmp, cursor1, length1, 0, comparison);
                    if (count1 != 0)
                    {
                        Array.Copy(tmp, cursor1, array, dest, count1);
                        dest += count1;
                        cursor1 += count1;
                        length1 -= count1;
                        if (length1 <= 1)
                        {
                            goto outer;
                        }
                    }
                    array[dest++] = array[cursor2++];
                    if (--length2 == 0)
                    {
                        goto outer;
                    }

                    count2 = GallopLeft(tmp[cursor1], array, cursor2, length2, 0, comparison);
                    if (count2 != 0)
                    {
                        Array.Copy(array, cursor2, array, dest, count2);
                        dest += count2;
                        cursor2 += count2;
                        length2 -= count2;
                        if (length2 == 0)
                        {
                            goto outer;
                        }
                    }

                    array[dest++] = tmp[cursor1++];
                    if (--length1 == 1)
                    {
                        goto outer;
                    }

                    // Each productive gallop round lowers the threshold, so galloping is
                    // re-entered sooner.
                    minGallop--;
                }
                while (count1 >= MinGallop | count2 >= MinGallop);

                if (minGallop < 0)
                {
                    minGallop = 0;
                }

                // Leaving gallop mode raises the threshold, so poorly suited data drifts back to
                // plain merging.
                minGallop += 2; // Penalize for leaving gallop mode
            } // End of "outer" loop

        outer:

            // Saving for next merge
            m_minGallop = (minGallop < 1 ? 1 : minGallop);

            // Normal finish: the rest of run2 moves down, then run1's last, largest element goes
            // at the end.
            if (length1 == 1)
            {
                Array.Copy(array, cursor2, array, dest, length2);
                array[dest + length2] = tmp[cursor1]; //  Copy last element
            }
            else if (length1 == 0)
            {
                // Run1's last element is larger than all of run2, so run1 can empty first only if
                // the comparison is inconsistent.
                throw new ArgumentException("Comparison method violates its general contract!");
            }
            else
            {
                // Run2 is exhausted, so the remaining run1 elements fill the tail from tmp.
                Array.Copy(tmp, cursor1, array, dest, length1);
            }
        }

        /// <summary>
        /// Merge high elements of the runs.
        /// </summary>
        /// <param name="base1">Base index of the first run.</param>
        /// <param name="length1">Length of the fist run.</param>
        /// <param name="base2">Start index of the second run.</param>
        /// <param name="length2">Length of the second run.</param>
        private void MergeHigh(int base1, int length1, int base2, int length2)
        {
            T[] array = m_array;

            // Copy second run into temp array
            T[] tmp = EnsureCapacity(length2);
            // Run2 moves to tmp and the merge fills from the top down, so dest always stays above
            // cursor1.
            Array.Copy(array, base2, tmp, 0, length2);

            int cursor1 = base1 + length1 - 1; // Indexes into array
            int cursor2 = length2 - 1; // Indexes into tmp array
            int dest = base2 + length2 - 1; // Indexes into array

            // Move last element of first run and deal with degenerate cases
            array[dest--] = array[cursor1--];
            // Run1's last element is greater than all of run2, so it goes to the very end without
            // a comparison.
            if (--length1 == 0)
            {
                Array.Copy(tmp, 0, array, dest - (length2 - 1), length2);
                return;
            }

            // The remaining run2 element is its first one, which is smaller than all of run1, so
            // run1 shifts up and that element takes the lowest slot.
            if (length2 == 1)
            {
                dest -= length1;
                cursor1 -= length1;
                Array.Copy(array, cursor1 + 1, array, dest + 1, length1);
                array[dest] = tmp[cursor2];
                return;
            }

            Comparison<T> comparison = m_comparison;
            int mingallop = m_minGallop;

            while (true)
            {
                int count1 = 0;
                int count2 = 0;

                do
                {
                    // Walking downward, ties take from tmp (run2), so equal run2 elements stay
                    // after their run1 counterparts.
                    if (comparison(tmp[cursor2], array[cursor1]) < 0)
                    {
                        array[dest--] = array[cursor1--];
                        count1++;
                        count2 = 0;
                        if (--length1 == 0)
                        {
                            goto outer;
                        }
                    }
                    else
                    {
                        array[dest--] = tmp[cursor2--];
                        count2++;
                        count1 = 0;
                        if (--length2 == 1)
                        {
                            goto outer;
                        }
                    }
                }
                while ((count1 | count2) < mingallop);

                do
                {
                    // Counts the run1 elements strictly greater than the tmp key, searching from
                    // the high end.
                    count1 = length1 - GallopRight(tmp[cursor2], array, base1, length1, length1 - 1, comparison);
                    if (count1 != 0)
                    {
                        dest -= count1;
                        cursor1 -= count1;
                        length1 -= count1;
                        Array.Copy(array, cursor1 + 1, array, dest + 1, count1);
                        if (length1 == 0)
                        {
                            goto outer;
                        }
                    }

                    array[dest--] = tmp[cursor2--];
                    if (--length2 == 1)
                    {
                        goto outer;
                    }

                    // Counts the run2 elements >= run1's current element; all of them go above it.
                    count2 = length2 - GallopLeft(array[cursor1], tmp, 0, length2, length2 - 1, comparison);
                    if (count2 != 0)
                    {
                        dest -= count2;
                        cursor2 -= count2;
                        length2 -= count2;
                        Array.Copy(tmp, cursor2 + 1, array, dest + 1, count2);
                        if (length2 <= 1) // length2 == 1 || length2 == 0
                        {
                            goto outer;
                        }
                    }
                    array[dest--] = array[cursor1--];
                    if (--length1 == 0)
                    {
                        goto outer;
                    }

                    mingallop--;
                }
                while (count1 >= MinGallop | count2 >= MinGallop);

                if (mingallop < 0)
                {
                    mingallop = 0;
                }

                mingallop += 2; // Penalize for leaving gallop mode
            } // End of "outer" loop

        outer:

            // Saving for next merge
            m_minGallop = (mingallop < 1 ? 1 : mingallop);

            if (length2 == 1)
            {
                dest -= length1;
                cursor1 -= length1;
                Array.Copy(array, cursor1 + 1, array, dest + 1, length1);
                array[dest] = tmp[cursor2]; // Copy last element
            }
            else if (length2 == 0)
            {
                // Same contract check as in MergeLow: run2's first element is smaller than all of
                // run1, so run2 cannot empty first.
                throw new ArgumentException("Comparison method violates its general contract!");
            }
            else
            {
                Array.Copy(tmp, 0, array, dest - (length2 - 1), length2);
            }
        }

        #region Gallop

        /// <summary>
        /// Locates the position at which to insert the specified key.
        /// All elements in [base, base + hint) are considered too small. All
        /// elements in [base+length, base+length) are considered large. The 
        /// fill something between will be tested.
        /// </summary>
        /// <param name="key">The key for this gallop operation.</param>
        /// <param name="array">Array with all orthers data.</param>
        /// <param name="base">Start index in the array, included in gallop operation.</param>
        /// <param name="length">Count of elements in array, includedl in gallop operation.</param>
        /// <param name="hint">The index at which to begin the gallop.</param>
        /// <param name="comparison">Comparison method.</param>
        /// <returns>.</returns>
        private static int GallopLeft(T key, IList<T> array, int @base, int length, int hint, Comparison<T> comparison)
        {
            int cursor;
            int maxCursor;
            int minCursor;

            // Returns the leftmost insertion point k, with array[base+k-1] < key <= array[base+k],
            // so the key lands before equal elements. Probes hint±1, 3, 7, 15, … and then
            // binary-searches the last gap.
            if (comparison(key, array[@base + hint]) > 0)
            {
                // Gallop right until array[base + hint + lastOfs] < key <= array[base + hint + offset]
                int maxDelta = length - hint;
                cursor = 0;
                maxCursor = 1;

                while (maxCursor < maxDelta && comparison(key, array[@base + hint + maxCursor]) > 0)
                {
                    cursor = maxCursor;
                    maxCursor = (maxCursor << 1) + 1;
                    // Doubling can wrap negative on very long ranges; clamping to the limit ends
                    // the probe.
                    if (maxCursor <= 0) // int overflow
                    {
                        maxCursor = maxDelta;
                    }
                }

                if (maxCursor > maxDelta)
                {
                    maxCursor = maxDelta;
                }

                // Make offsets of array[base]
                cursor += hint;
                maxCursor += hint;
            }
            else // key <= array[base + hint]
            {
                // Gallop left until array[base + hint -maxOfs] < key <= array[base + hint - lastOfs]
                int maxDelta = hint + 1;
                maxCursor = 1;
                cursor = 0;

                while (maxCursor < maxDelta && comparison(key, array[@base + hint - maxCursor]) <= 0)
                {
                    cursor = maxCursor;
                    maxCursor = (maxCursor << 1) + 1;
                    if (maxCursor <= 0) // int overflow
                    {
                        maxCursor = maxDelta;
                    }
                }

                if (maxCursor > maxDelta)
                {
                    maxCursor = maxDelta;
                }

                // Make offsets of array[base]
                int tmp = cursor;
                // Converts offsets measured leftward from hint into offsets from base.
                cursor = hint - maxCursor;
                maxCursor = hint - tmp;
            }

            // assert -1 <= lastOfs < maxOfs <= len (in slide!!)
            minCursor = cursor + 1;

            // The answer lies in (cursor, maxCursor]. Binary search narrows that interval to one
            // position.
            while (minCursor < maxCursor)
            {
                int m = minCursor + ((maxCursor - minCursor) >> 1);
                if (comparison(key, array[@base + m]) > 0)
                {
                    minCursor = m + 1;
                }
                else
                {
                    maxCursor = m;
                }
            }

            return maxCursor;
        }

        /// <summary>
        /// Locates the position to insert the object to the sorted array, "to the right"
        /// meaning that the "false" parameter "warns" when merging runs.
        /// All elements in [base, base + hint) are considered too small. All
        /// elements in [base+length, base+length) are considered large. The 
        /// fill something between will be tested.
        /// </summary>
        /// <param name="key">The key for this gallop operation.</param>
        /// <param name="array">The array with temp data.</param>
        /// <param name="base">Start index in the array.</param>
        /// <param name="length">Count of elements in array, included in the gallop.</param>
        /// <param name="hint">The index at which to begin the gallop.</param>
        /// <param name="comparison">Comparison method.</param>
        /// <returns>The count of elements, that were less than the key.</returns>
        private static int GallopRight(T key, IList<T> array, int @base, int length, int hint, Comparison<T> comparison)
        {
            int minCursor = 1;
            int cursor = 0;
            // Mirror of GallopLeft, but returns the rightmost point: the count of elements <= key,
            // so the key lands after equal elements.
            if (comparison(key, array[@base + hint]) < 0)
            {
                // Gallop left until array[base + hint - offset] <= key < array[base + hint - lastOffset] 
                int maxCursor = hint + 1;
                while (minCursor < maxCursor && comparison(key, array[@base + hint - minCursor]) < 0)
                {
                    cursor = minCursor;
                    minCursor = (minCursor << 1) + 1;
                    if (minCursor <= 0) // int overflow
                    {
                        minCursor = maxCursor;
                    }
                }

                if (minCursor > maxCursor)
                {
                    minCursor = maxCursor;
                }

                // Position from array base
                int tmp = cursor;
                cursor = hint - minCursor;
                minCursor = hint - tmp;
            }
            else
            {
                // Gallop right until array[base+hint+lastOfs] <= key < array[base+hint+offset]
                int maxCursor = length - hint;
                // >= 0 steps over equal elements, which is what puts the key to their right.
                while (minCursor < maxCursor && comparison(key, array[@base + hint + minCursor]) >= 0)
                {
                    cursor = minCursor;
                    minCursor = (minCursor << 1) + 1;
                    if (minCursor <= 0) // int overflow
                    {
                        minCursor = maxCursor;
                    }
                }

                if (minCursor > maxCursor)
                {
                    minCursor = maxCursor;
                }

                // Make offsets of array[base]
                cursor += hint;
                minCursor += hint;
            }

            // assert -1 <= lastOfs < maxOfs <= len (in slide!!)
            // Array[base + lastOfs] <= key < array[maxOfs], so public int "lastOfs" +- 1 (they was offseted for 1)
            cursor++;
            while (cursor < minCursor)
            {
                int m = cursor + ((minCursor - cursor) >> 1);
                if (comparison(key, array[@base + m]) < 0)
                {
                    minCursor = m;
                }
                else
                {
                    cursor = m + 1;
                }
            }

            return minCursor;
        }

        #endregion

        /// <summary>
        /// Sorts array from the beginning to the end. Elements
        /// comparing is with System.IComparable<T> interface.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        public static void Sort(T[] array)
        {
            Sort(array, (x, y) => x.CompareTo(y));
        }

        /// <summary>
        /// Sorts array from the beginning to the end. Elements
        /// comparing is with comparer.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="comparer">Comparer class.</param>
        public static void Sort(T[] array, Comparer<T> comparer)
        {
            Sort(array, comparer.Compare);
        }

        /// <summary>
        /// Sorts array from the beginning to the end. Elements
        /// comparing is with comparison Method.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="comparison">Comparison method.</param>
        public static void Sort(T[] array, Comparison<T> comparison)
        {
            Sort(array, 0, array.Length, comparison);
        }

        /// <summary>
        /// Sorts a range of array from low to high. Elements
        /// comparing is comparison Method.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="low">Start index of sort operation in the array (inclued).</param>
        /// <param name="high">End index of sort operation in the array (not included).</param>
        /// <param name="comparison">Comparison method.</param>
        public static void Sort(T[] array, int low, int high, Comparison<T> comparison)
        {
            // A null comparison falls back to Array.Sort with the elements' default comparer.
            if (comparison == null)
            {
                // Hmm. Just to be fast and robust to bugs
                Array.Sort(array, low, high - low);
                return;
            }

            // Check we are OK
            RangeCheck(array.Length, low, high);

            // Get our length
            int nLength = high - low;

            // Nothing to sort?
            if (nLength < 2)
            {
                return;
            }

            // If array is small, do a "mini-TimSort" with no merges (uses binary insertion sort)
            if (nLength < MinMerge)
            {
                // Short ranges skip merging. The natural run is extended by binary insertion, and
                // no tmp buffer or run stack is allocated.
                int initRunLength = CountRunAndMakeAscending(array, low, high, comparison);
                BinarySort(array, low, high, low + initRunLength, comparison);
                return;
            }

            // Sort
            CTimSort<T> timSort = new CTimSort<T>(array, comparison);
            // For example, 1000 returns 32, since 1000/32 is just under 32, while 1024 returns 16.
            int minRun = MinRunLength(nLength);

            // Push runs to the stack
            do
            {
                // Identify next run
                int nRunLength = CountRunAndMakeAscending(array, low, high, comparison);

                // If run is short, extend to min(minRun, nLength)
                if (nRunLength < minRun)
                {
                    // The final run may be shorter than minRun, so force is capped at what
                    // remains.
                    int force = nLength <= minRun ? nLength : minRun;
                    BinarySort(array, low, low + force, low + nRunLength, comparison);
                    nRunLength = force;
                }

                // Push run to the stack and maybe merge
                timSort.PushRun(low, nRunLength);
                // Merging after every push keeps the stack within its fixed depth.
                timSort.MergeCollapse();

                // Advance to find next run
                low += nRunLength;
                nLength -= nRunLength;
            }
            while (nLength != 0);

            // Merge all remaining runs
            timSort.MergeForceCollapse();
        }

        /// <summary>
        /// Returns the minimum acceptable run length for an array of n elements.
        /// Returned value in range from (TimSort<T>.MinMerge/2) to TimSort<T>.MinMerge, 
        /// contains (or is equal to) a power of 2.
        /// </summary>
        /// <param name="n">Array length to shot.</param>
        /// <returns>Minimum run length for the array.</returns>
        /// <remarks>
        /// The mthod returns (TimSort<T>.MinMerge/2) if and only if array
        /// length equals a power of 2.
        /// Otherwise the function returns a value X, such
        /// that n/X is close to, but strictly less
        /// than to a power of 2.
        /// </remarks>
        private static int MinRunLength(int n)
        {
            // Internal private variable
            int r = 0;

            // Halve until n < MinMerge, remembering whether any 1 bit was shifted out. That bit
            // rounds the result up, so n/result stays just below a power of 2.
            while (n >= MinMerge)
            {
                // Get's last bit
                // WARNING: 'and' operation result will evaluated to true ONLY if both bits have value of 1
                r |= (n & 1);

                // Divide by 2
                n >>= 1;
            }

            return n + r;
        }

        /// <summary>
        /// Returns the length of the run beggining at the specified position in 
        /// the arrays and reverses the run if it is descending (ensuring that the
        /// run will always be ascending when the method returns).
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="low">First element of a run.</param>
        /// <param name="high">Higher boundary.</param>
        /// <param name="comparison">Comparison method.</param>
        /// <returns>The length of the run.</returns>
        private static int CountRunAndMakeAscending(T[] array, int low, int high, Comparison<T> comparison)
        {
            // Move cursor to the second element
            int cursor = low + 1;
            if (cursor == high)
            {
                return 1;
            }

            // Find end of run, and reverse range if descending
            if (comparison(array[cursor++], array[low]) < 0)
            {
                // Descending
                // We had already moved cursor by 1
                while (cursor < high && comparison(array[cursor], array[cursor - 1]) < 0)
                {
                    // Keep moving the end of run
                    cursor++;
                }

                // Only strictly descending runs are reversed. An equal pair ends the run, because
                // reversing it would swap the order of equal elements.
                Array.Reverse(array, low, cursor - low);
            }
            else
            {
                // Ascending
                // We had already moved cursor by 1
                while (cursor < high && comparison(array[cursor], array[cursor - 1]) >= 0)
                {
                    // Keep moving the end of run
                    cursor++;
                }
            }

            return cursor - low;
        }

        /// <summary>
        /// Sorts array using binary insertion sort.
        /// </summary>
        /// <param name="array">Array to sort.</param>
        /// <param name="low">Lower index of range (inclued).</param>
        /// <param name="high">Higher index of range (not included).</param>
        /// <param name="start">Index after witch array is already insertion sorted.</param>
        /// <param name="comparison">Comparison method.</param>
        private static void BinarySort(T[] array, int low, int high, int start, Comparison<T> comparison)
        {
            // A single element is a sorted prefix by itself.
            if (start == low)
            {
                ++start;
            }

            // For all items we are going to sort. Already is sorted
            for (; start < high; ++start)
            {
                // Current item
                T pivot = array[start];

                // Set the left hand side boundary for binary insertion
                int left = low;

                // Set the right hand side boundary for binary insertion
                int right = start;

                // Find where we're going to insert this item
                while (left < right)
                {
                    int p = (left + right) >> 1;
                    // Strict < places the pivot after elements equal to it, which keeps the sort
                    // stable.
                    if (comparison(pivot, array[p]) < 0)
                    {
                        right = p;
                    }
                    else
                    {
                        left = p + 1;
                    }
                }

                // Number of elements that shift right by one. The two smallest cases avoid an
                // Array.Copy call.
                int n = (start - left);

                // Right side of elements that will be shifted
                switch (n)
                {
                    case 2:
                        array[left + 2] = array[left + 1];
                        array[left + 1] = array[left];
                        break;
                    case 1:
                        array[left + 1] = array[left];
                        break;
                    default:
                        Array.Copy(array, left, array, left + 1, n);
                        break;
                }

                array[left] = pivot;
            }
        }

        /// <summary>
        /// Ensures that the temp storage array has the capacity at least of the specified length.
        /// </summary>
        /// <param name="minCapacity">Required tmp array legth.</param>
        /// <returns>Temp array.</returns>
        private T[] EnsureCapacity(int minCapacity)
        {
            T[] tmp = m_tmp;
            if (tmp.Length < minCapacity)
            {
                // Compute smallest power of 2 > minCapacity
                int i = minCapacity;
                // Smears the top bit downward, then adds 1 for the next power of 2 strictly above.
                // For example, 100 gives 127 and then 128, and 64 gives 128.
                i |= i >> 1;
                i |= i >> 2;
                i |= i >> 4;
                i |= i >> 8;
                i |= i >> 16;
                i++;

                // Overfow
                i = i < 0 ? minCapacity : Math.Min(i, m_array.Length >> 1);

                // The result is capped at half the array, since a merge never copies more than the
                // shorter run. A negative result after overflow falls back to minCapacity.
                tmp = new T[i];
                m_tmp = tmp;
            }

            return tmp;
        }

        /// <summary>
        /// Check that fromIndex and toIndex are in range.
        /// </summary>
        /// <param name="arrayLength">Array length in which to sort elements.</param>
        /// <param name="fromIndex">Lower boundary (inclued).</param>
        /// <param name="toIndex">Higher boundary (not included).</param>
        private static void RangeCheck(int arrayLength, int fromIndex, int toIndex)
        {
            // fromIndex == toIndex is allowed and means an empty range.
            if (fromIndex > toIndex)
            {
                throw new ArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
            }
            if (fromIndex < 0)
            {
                throw new IndexOutOfRangeException(fromIndex.ToString());
            }
            if (toIndex > arrayLength)
            {
                throw new IndexOutOfRangeException(toIndex.ToString());
            }
        }
    }
}
