/*
 * Extension helpers for List<T>: reordering in place through Swap, copying, filling, and reading
 * or writing IPersistant items on a CStudyFile stream as a version, a count, then each item.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
  public static class ListExtensions
  {
    public static void Shuffle<T>(this List<T> lst, Random r = null)
    {
      r = r ?? new Random();
      // Fisher–Yates shuffle: each slot from the last down to index 1 swaps with a random slot in
      // 0..i, so empty or one-item lists stay unchanged.
      for (int i = lst.Count - 1; i > 0; i--)
      {
        int swapIndex = r.Next(i + 1);
        Swap(lst, i, swapIndex);
      }
    }

    /// <summary>
    /// lIndex must be below Count - 1, otherwise the indexer throws.
    /// </summary>
    public static void MoveDown<T>(this List<T> lst, int lIndex)
    {
      Swap(lst, lIndex, lIndex + 1);
    }

    public static void MoveUp<T>(this List<T> lst, int lIndex)
    {
      Swap(lst, lIndex, lIndex - 1);
    }

    public static void Swap<T>(this List<T> lst, int lIndex1, int lIndex2)
    {
      var val = lst[lIndex2];
      lst[lIndex2] = lst[lIndex1];
      lst[lIndex1] = val;
    }

    public static List<string> Clone(this List<string> lst)
    {
      return new List<string>(lst);
    }

    public static void Load<T>(this List<T> lst, CStudyFile oStudyFile)
      where T : IPersistant, new()
    {
      // Only version 1 is read; any other value throws before any item is added.
      if (oStudyFile.Stream.ReadLineInt32() != 1)
      {
        throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }

      var iCount = oStudyFile.Stream.ReadLineInt32();
      for (int i = 0; i < iCount; i++)
      {
        var oNew = new T() as IPersistant; 
        oNew.Load(oStudyFile);
        lst.Add((T)oNew);
      }
    }

    public static void Save<T>(this List<T> lst, CStudyFile oStudyFile)
      where T : IPersistant
    {
      oStudyFile.Stream.WriteLine(1); // version
      oStudyFile.Stream.WriteLine(lst.Count);
      foreach (var item in lst)
      {
        item.Save(oStudyFile);
      }
    }

    public static void Fill<T>(this List<T> lst, T value, int iCount = 0)
    {
      // Zero means the current Capacity, taken once: a new List<int>(4) gets four copies.
      iCount = (iCount == 0) ? lst.Capacity : iCount;

      for (int i = 0; i < iCount; i++)
      {
        lst.Add(value);
      }
    }
    
  }

  public sealed class ListItemClickEventArgs
  {
    public List<int> SelectedIndices { get; private set; }
    public ListItemClickEventArgs(IEnumerable<int> oSelectedIndices)
    {
      SelectedIndices = new List<int>(oSelectedIndices);
    }
  }
}
