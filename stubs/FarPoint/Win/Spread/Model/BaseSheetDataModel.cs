// Stand-in for FarPoint.Win.Spread.Model.BaseSheetDataModel (FarPoint Spread for WinForms): a sheet's data
// as rows and columns of values. The base keeps the values in memory; a derived model (the program's
// RespondentsDataTable) reads and writes them elsewhere and reports its changes through OnChanged.
using System;
using System.Collections.Generic;

namespace FarPoint.Win.Spread.Model
{
  public class BaseSheetDataModel
  {
    private readonly Dictionary<long, object> m_oValues = new Dictionary<long, object>();
    private int m_iRowCount;
    private int m_iColumnCount;

    public event EventHandler<SheetDataModelEventArgs> Changed;

    public virtual int RowCount
    {
      get { return m_iRowCount; }
      set { m_iRowCount = value; OnChanged(new SheetDataModelEventArgs(-1, -1, -1, -1, SheetDataModelEventType.ModelChanged)); }
    }

    public virtual int ColumnCount
    {
      get { return m_iColumnCount; }
      set { m_iColumnCount = value; OnChanged(new SheetDataModelEventArgs(-1, -1, -1, -1, SheetDataModelEventType.ModelChanged)); }
    }

    public virtual object GetValue(int row, int column)
    {
      object o;
      return m_oValues.TryGetValue(((long)row << 32) | (uint)column, out o) ? o : null;
    }

    public virtual void SetValue(int row, int column, object value)
    {
      m_oValues[((long)row << 32) | (uint)column] = value;
      OnChanged(new SheetDataModelEventArgs(row, column, 1, 1, SheetDataModelEventType.CellsUpdated));
    }

    public virtual bool IsRowUsed(int row)
    {
      for (int c = 0; c < ColumnCount; c++)
      {
        if (GetValue(row, c) != null)
        {
          return true;
        }
      }
      return false;
    }

    public virtual bool IsEditable(int row, int column)
    {
      return true;
    }

    public virtual bool IsEmpty()
    {
      return m_oValues.Count == 0;
    }

    protected virtual void OnChanged(SheetDataModelEventArgs e)
    {
      Changed?.Invoke(this, e);
    }
  }
}
