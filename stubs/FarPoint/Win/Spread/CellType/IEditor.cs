// Stand-in for FarPoint.Win.Spread.CellType.IEditor (FarPoint Spread for WinForms): an editor the grid puts
// over a cell: it supplies the control, takes and gives back the value and reports when editing ends.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FarPoint.Win.Spread.CellType
{
  public interface IEditor
  {
    event EventHandler EditingCanceled;
    event EventHandler EditingStopped;

    Control GetEditorControl(Appearance appearance, float zoomFactor);
    object GetEditorValue();
    void SetEditorValue(object value);
    void StartEditing(EventArgs e, bool selectAll, bool autoClipboard);
    void CancelEditing();
    bool StopEditing();
  }
}
