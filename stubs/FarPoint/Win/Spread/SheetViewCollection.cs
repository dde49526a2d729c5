// Stand-in for FarPoint.Win.Spread.SheetViewCollection (FarPoint Spread for WinForms): the sheets of a grid.
using System;
using System.Collections.Generic;

namespace FarPoint.Win.Spread
{
  public class SheetViewCollection
  {
    private readonly List<SheetView> m_oSheets = new List<SheetView>();
    private readonly Action m_fnChanged;

    internal SheetViewCollection(Action fnChanged)
    {
      m_fnChanged = fnChanged;
    }

    public SheetView this[int index] => m_oSheets[index];

    public int Count => m_oSheets.Count;

    public int Add(SheetView sheet)
    {
      m_oSheets.Add(sheet);
      m_fnChanged();
      return m_oSheets.Count - 1;
    }

    public void RemoveAt(int index)
    {
      m_oSheets.RemoveAt(index);
      m_fnChanged();
    }

    public void Clear()
    {
      m_oSheets.Clear();
      m_fnChanged();
    }

    public int IndexOf(SheetView sheet)
    {
      return m_oSheets.IndexOf(sheet);
    }

    /// <summary>Takes the sheet at fromIndex out and puts it in at toIndex.</summary>
    public void Move(int fromIndex, int toIndex)
    {
      SheetView oSheet = m_oSheets[fromIndex];
      m_oSheets.RemoveAt(fromIndex);
      m_oSheets.Insert(toIndex, oSheet);
      m_fnChanged();
    }
  }
}
