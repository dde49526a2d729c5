// Stand-in for FarPoint.Win.Spread.FpSpread (FarPoint Spread for WinForms): the grid control. It holds the
// sheets, paints the active one (headers, cells with their styles, spans, borders and the selection),
// shows a tab for each sheet along its bottom when it holds more than one (a click makes that sheet active),
// lets the user move about, select and edit cells with each cell type's editor, and saves its sheets to an
// Excel workbook.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FarPoint.Excel;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
  public class FpSpread : Control, ISupportInitialize
  {
    private readonly InputMap m_oFocusedMap = new InputMap();
    private readonly InputMap m_oAncestorMap = new InputMap();
    private readonly VScrollBar m_oVScroll = new VScrollBar { Dock = DockStyle.Right };
    private readonly HScrollBar m_oHScroll = new HScrollBar { Dock = DockStyle.Bottom };
    private readonly ToolTip m_oTextTip = new ToolTip();
    private Point m_oTipCell = new Point(-1, -1);
    private int m_iActiveSheet;
    private Control m_oEditor;
    private BaseCellType m_oEditorType;
    private int m_iEditRow;
    private int m_iEditColumn;
    private Point? m_oDragStart;

    public FpSpread()
    {
      Sheets = new SheetViewCollection(OnSheetsChanged);
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
      BackColor = SystemColors.AppWorkspace;
      AllowCellOverflow = true;
      SelectionBlockOptions = SelectionBlockOptions.Cells;
      m_oVScroll.Scroll += OnScrollBar;
      m_oHScroll.Scroll += OnScrollBar;
      Controls.Add(m_oVScroll);
      Controls.Add(m_oHScroll);
    }

    public event LeaveCellEventHandler LeaveCell;
    public event EditorNotifyEventHandler ComboSelChange;

    public SheetViewCollection Sheets { get; }
    public bool AllowCellOverflow { get; set; }
    /// <summary>
    /// The stub stores the two scroll bar policies but never reads them; OnPaint shows each bar
    /// only when the sheet does not fit or the view is scrolled, unlike Spread, where the Always
    /// and Never policies keep a bar shown or hidden.
    /// </summary>
    public ScrollBarPolicy HorizontalScrollBarPolicy { get; set; }
    public ScrollBarPolicy VerticalScrollBarPolicy { get; set; }
    public ScrollBarTrackPolicy ScrollBarTrackPolicy { get; set; }
    public ClipboardOptions ClipboardOptions { get; set; }
    public TextTipPolicy TextTipPolicy { get; set; }
    public int TextTipDelay { get; set; }
    public SelectionBlockOptions SelectionBlockOptions { get; set; }
    public bool EditModeReplace { get; set; }

    /// <summary>
    /// EditMode can only be read in this stub; in Spread it can also be set, and setting it to true
    /// or false starts or ends editing of the active cell.
    /// </summary>
    public bool EditMode => m_oEditor != null;

    public int ActiveSheetIndex
    {
      get { return Sheets.Count == 0 ? -1 : Math.Min(m_iActiveSheet, Sheets.Count - 1); }
      set
      {
        StopCellEditing();
        m_iActiveSheet = value;
        m_oVScroll.Value = 0;
        m_oHScroll.Value = 0;
        Invalidate();
      }
    }

    public SheetView ActiveSheet
    {
      get { return ActiveSheetIndex < 0 ? null : Sheets[ActiveSheetIndex]; }
      set
      {
        int i = Sheets.IndexOf(value);
        if (i >= 0)
        {
          ActiveSheetIndex = i;
        }
      }
    }

    // With ScrollBarTrackPolicy.Off the view follows a dragged scroll box only when it is let go.
    private void OnScrollBar(object sender, ScrollEventArgs e)
    {
      if (e.Type != ScrollEventType.ThumbTrack || ScrollBarTrackPolicy == ScrollBarTrackPolicy.Both)
      {
        Invalidate();
      }
    }

    public InputMap GetInputMap(InputMapMode mode)
    {
      return mode == InputMapMode.WhenFocused ? m_oFocusedMap : m_oAncestorMap;
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
      Invalidate();
    }

    /// <summary>
    /// Writes every sheet to one workbook: .xlsx when the flags hold UseOOXMLFormat, .xls otherwise.
    /// Returns false when the file could not be written.
    /// </summary>
    public bool SaveExcel(string fileName, ExcelSaveFlags saveFlags)
    {
      StopCellEditing();
      ExcelWriter.Save(this, fileName, saveFlags);
      return true;
    }

    private void OnSheetsChanged()
    {
      PerformLayout();
      foreach (SheetView oSheet in EnumerateSheets())
      {
        oSheet.Changed -= OnSheetChanged;
        oSheet.Changed += OnSheetChanged;
      }
      Invalidate();
    }

    private System.Collections.Generic.IEnumerable<SheetView> EnumerateSheets()
    {
      for (int i = 0; i < Sheets.Count; i++)
      {
        yield return Sheets[i];
      }
    }

    private void OnSheetChanged(object sender, EventArgs e)
    {
      if (sender == ActiveSheet && IsHandleCreated)
      {
        Invalidate();
      }
    }

    // ---- layout ----

    private int TabsHeight => Sheets.Count > 1 ? Font.Height + 8 : 0;

    // The sheet tabs take a strip along the bottom, under the scroll bars.
    public override Rectangle DisplayRectangle => new Rectangle(0, 0, ClientSize.Width, ClientSize.Height - TabsHeight);

    private Rectangle TabBounds(int i)
    {
      int x = 0;
      for (int j = 0; j < i; j++)
      {
        x += TabWidth(j);
      }
      return new Rectangle(x, ClientSize.Height - TabsHeight, TabWidth(i), TabsHeight);
    }

    private int TabWidth(int i) => TextRenderer.MeasureText(Sheets[i].SheetName ?? "", Font).Width + 16;

    private int HeaderWidth(SheetView oSheet) => oSheet.RowHeaderVisible ? (int)oSheet.RowHeader.Width : 0;

    private int HeaderHeight(SheetView oSheet) => oSheet.ColumnHeaderVisible ? (int)oSheet.ColumnHeader.Height : 0;

    private int ColumnWidth(SheetView oSheet, int c)
    {
      Column oCol = oSheet.PeekColumn(c);
      return oCol == null ? 60 : (int)oCol.Width;
    }

    private int RowHeight(SheetView oSheet, int r)
    {
      Row oRow = oSheet.PeekRow(r);
      return oRow == null ? 20 : (int)oRow.Height;
    }

    private int ColumnLeft(SheetView oSheet, int c)
    {
      int x = HeaderWidth(oSheet);
      for (int i = m_oHScroll.Value; i < c; i++)
      {
        x += ColumnWidth(oSheet, i);
      }
      return x;
    }

    private int RowTop(SheetView oSheet, int r)
    {
      int y = HeaderHeight(oSheet);
      for (int i = m_oVScroll.Value; i < r; i++)
      {
        y += RowHeight(oSheet, i);
      }
      return y;
    }

    private Rectangle CellBounds(SheetView oSheet, int r, int c)
    {
      int iRows = 1;
      int iCols = 1;
      CellRange oSpan = oSheet.GetSpanCell(r, c);
      if (oSpan != null && oSpan.Row == r && oSpan.Column == c)
      {
        iRows = Math.Max(1, oSpan.RowCount);
        iCols = Math.Max(1, oSpan.ColumnCount);
      }
      int w = 0;
      for (int i = c; i < c + iCols && i < oSheet.ColumnCount; i++)
      {
        w += ColumnWidth(oSheet, i);
      }
      int h = 0;
      for (int i = r; i < r + iRows && i < oSheet.RowCount; i++)
      {
        h += RowHeight(oSheet, i);
      }
      return new Rectangle(ColumnLeft(oSheet, c), RowTop(oSheet, r), w, h);
    }

    private bool HitTest(Point p, out int row, out int column)
    {
      row = -1;
      column = -1;
      SheetView oSheet = ActiveSheet;
      if (oSheet == null)
      {
        return false;
      }
      int x = HeaderWidth(oSheet);
      for (int c = m_oHScroll.Value; c < oSheet.ColumnCount && x <= p.X; c++)
      {
        x += ColumnWidth(oSheet, c);
        if (p.X < x)
        {
          column = c;
        }
      }
      int y = HeaderHeight(oSheet);
      for (int r = m_oVScroll.Value; r < oSheet.RowCount && y <= p.Y; r++)
      {
        y += RowHeight(oSheet, r);
        if (p.Y < y)
        {
          row = r;
        }
      }
      if (row < 0 || column < 0)
      {
        return false;
      }
      CellRange oSpan = oSheet.GetSpanCell(row, column);
      if (oSpan != null)
      {
        row = oSpan.Row;
        column = oSpan.Column;
      }
      return true;
    }

    // ---- painting ----

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      SheetView oSheet = ActiveSheet;
      Graphics g = e.Graphics;
      if (oSheet == null)
      {
        return;
      }
      int iHeight = ClientSize.Height - TabsHeight;
      m_oVScroll.Maximum = Math.Max(0, oSheet.RowCount - 1);
      m_oHScroll.Maximum = Math.Max(0, oSheet.ColumnCount - 1);
      // The scroll bars show only as needed: when the sheet does not fit.
      int iAllWidth = HeaderWidth(oSheet);
      for (int c = 0; c < oSheet.ColumnCount && iAllWidth <= ClientSize.Width; c++)
      {
        iAllWidth += ColumnWidth(oSheet, c);
      }
      int iAllHeight = HeaderHeight(oSheet);
      for (int r = 0; r < oSheet.RowCount && iAllHeight <= iHeight; r++)
      {
        iAllHeight += RowHeight(oSheet, r);
      }
      m_oHScroll.Visible = iAllWidth > ClientSize.Width || m_oHScroll.Value > 0;
      m_oVScroll.Visible = iAllHeight > iHeight || m_oVScroll.Value > 0;
      int iRight = ClientSize.Width - (m_oVScroll.Visible ? m_oVScroll.Width : 0);
      int iBottom = iHeight - (m_oHScroll.Visible ? m_oHScroll.Height : 0);
      int iLastRow = m_oVScroll.Value;
      for (int y = RowTop(oSheet, iLastRow); iLastRow < oSheet.RowCount && y < iBottom; iLastRow++)
      {
        y += RowHeight(oSheet, iLastRow);
      }
      int iLastCol = m_oHScroll.Value;
      for (int x = ColumnLeft(oSheet, iLastCol); iLastCol < oSheet.ColumnCount && x < iRight; iLastCol++)
      {
        x += ColumnWidth(oSheet, iLastCol);
      }

      using (Pen oGridPen = new Pen(Color.LightGray))
      {
        // Painting always starts at the scroll position, so frozen rows and columns scroll out of
        // view with the rest; in Spread they stay in place.
        for (int r = m_oVScroll.Value; r < iLastRow; r++)
        {
          for (int c = m_oHScroll.Value; c < iLastCol; c++)
          {
            CellRange oSpan = oSheet.GetSpanCell(r, c);
            if (oSpan != null && (oSpan.Row != r || oSpan.Column != c))
            {
              continue;
            }
            Rectangle rc = CellBounds(oSheet, r, c);
            PaintOneCell(g, oSheet, r, c, rc, oGridPen);
          }
        }
      }
      PaintHeaders(g, oSheet, iLastRow, iLastCol);
      PaintTabs(g);
    }

    private void PaintTabs(Graphics g)
    {
      if (TabsHeight == 0)
      {
        return;
      }
      g.FillRectangle(SystemBrushes.Control, 0, ClientSize.Height - TabsHeight, ClientSize.Width, TabsHeight);
      for (int i = 0; i < Sheets.Count; i++)
      {
        Rectangle rc = TabBounds(i);
        g.FillRectangle(i == ActiveSheetIndex ? SystemBrushes.Window : SystemBrushes.Control, rc);
        g.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
        TextRenderer.DrawText(g, Sheets[i].SheetName, Font, rc, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
      }
    }

    private void PaintOneCell(Graphics g, SheetView oSheet, int r, int c, Rectangle rc, Pen oGridPen)
    {
      Appearance oApp = oSheet.GetAppearance(r, c);
      bool bLocked = oSheet.Protect && oSheet.GetLocked(r, c);
      Color oBack = bLocked && !oSheet.LockBackColor.IsEmpty ? oSheet.LockBackColor : oApp.BackColor;
      bool bSelected = IsSelected(oSheet, r, c);
      using (Brush oBrush = new SolidBrush(bSelected ? ControlPaint.Dark(oBack, 0.05f) : oBack))
      {
        g.FillRectangle(oBrush, rc);
      }
      g.DrawRectangle(oGridPen, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
      CellInfo oInfo = oSheet.PeekCell(r, c);
      if (oInfo != null && oInfo.CellPadding != null)
      {
        rc = new Rectangle(rc.X + oInfo.CellPadding.Left, rc.Y + oInfo.CellPadding.Top,
          rc.Width - oInfo.CellPadding.Left - oInfo.CellPadding.Right, rc.Height - oInfo.CellPadding.Top - oInfo.CellPadding.Bottom);
      }
      object oValue = oSheet.GetValue(r, c);
      Rectangle rcText = rc;
      BaseCellType oType = oSheet.GetCellType(r, c);
      if (AllowCellOverflow && oType.CanOverflow() && oApp.HorizontalAlignment == CellHorizontalAlignment.Left && !oApp.WordWrap)
      {
        // Text runs on over the empty cells to its right.
        for (int i = c + 1; i < oSheet.ColumnCount && oSheet.GetValue(r, i) == null && oSheet.GetSpanCell(r, i) == null && oSheet.GetCellType(r, i).CanBeOverflown(); i++)
        {
          rcText.Width += ColumnWidth(oSheet, i);
        }
      }
      oType.PaintCell(g, rcText, oApp, oValue, bSelected, bLocked, 1f);
      if (oInfo != null && oInfo.Border != null)
      {
        LineBorder b = oInfo.Border;
        using (Pen p = new Pen(b.Color, b.Thickness))
        {
          if (b.Left) g.DrawLine(p, rc.Left, rc.Top, rc.Left, rc.Bottom - 1);
          if (b.Top) g.DrawLine(p, rc.Left, rc.Top, rc.Right - 1, rc.Top);
          if (b.Right) g.DrawLine(p, rc.Right - 1, rc.Top, rc.Right - 1, rc.Bottom - 1);
          if (b.Bottom) g.DrawLine(p, rc.Left, rc.Bottom - 1, rc.Right - 1, rc.Bottom - 1);
        }
      }
      if (oInfo != null && !string.IsNullOrEmpty(oInfo.Note))
      {
        g.FillPolygon(Brushes.Red, new[] { new Point(rc.Right - 6, rc.Top), new Point(rc.Right - 1, rc.Top), new Point(rc.Right - 1, rc.Top + 5) });
      }
      if (r == oSheet.ActiveRowIndex && c == oSheet.ActiveColumnIndex && Focused)
      {
        using (Pen p = new Pen(SystemColors.Highlight, 2))
        {
          g.DrawRectangle(p, rc.X + 1, rc.Y + 1, rc.Width - 2, rc.Height - 2);
        }
      }
    }

    private static bool IsSelected(SheetView oSheet, int r, int c)
    {
      foreach (CellRange oRange in oSheet.GetSelections())
      {
        if (oRange.Contains(r, c))
        {
          return true;
        }
      }
      return false;
    }

    private void PaintHeaders(Graphics g, SheetView oSheet, int iLastRow, int iLastCol)
    {
      Font oFont = Font;
      if (oSheet.ColumnHeaderVisible)
      {
        for (int c = m_oHScroll.Value; c < iLastCol; c++)
        {
          Rectangle rc = new Rectangle(ColumnLeft(oSheet, c), 0, ColumnWidth(oSheet, c), HeaderHeight(oSheet));
          ControlPaint.DrawButton(g, rc, ButtonState.Flat);
          string strLabel = oSheet.PeekColumn(c)?.Label ?? AutoText(oSheet.ColumnHeader.AutoText, c);
          TextRenderer.DrawText(g, strLabel, oFont, rc, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
      }
      if (oSheet.RowHeaderVisible)
      {
        for (int r = m_oVScroll.Value; r < iLastRow; r++)
        {
          Rectangle rc = new Rectangle(0, RowTop(oSheet, r), HeaderWidth(oSheet), RowHeight(oSheet, r));
          ControlPaint.DrawButton(g, rc, ButtonState.Flat);
          string strLabel = AutoText(oSheet.RowHeader.AutoText, r);
          TextRenderer.DrawText(g, strLabel, oFont, rc, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
      }
      if (oSheet.ColumnHeaderVisible && oSheet.RowHeaderVisible)
      {
        ControlPaint.DrawButton(g, new Rectangle(0, 0, HeaderWidth(oSheet), HeaderHeight(oSheet)), ButtonState.Flat);
      }
    }

    private static string AutoText(HeaderAutoText eAuto, int i)
    {
      switch (eAuto)
      {
        case HeaderAutoText.Numbers:
          return (i + 1).ToString();
        case HeaderAutoText.Letters:
          string s = "";
          for (int n = i + 1; n > 0; n = (n - 1) / 26)
          {
            s = (char)('A' + (n - 1) % 26) + s;
          }
          return s;
        default:
          return "";
      }
    }

    // ---- moving, selecting and editing ----

    private bool MoveActiveCell(int row, int column)
    {
      SheetView oSheet = ActiveSheet;
      if (oSheet == null || row < 0 || column < 0 || row >= oSheet.RowCount || column >= oSheet.ColumnCount)
      {
        return false;
      }
      StopCellEditing();
      if (row != oSheet.ActiveRowIndex || column != oSheet.ActiveColumnIndex)
      {
        LeaveCellEventArgs e = new LeaveCellEventArgs(oSheet.ActiveRowIndex, oSheet.ActiveColumnIndex, row, column);
        LeaveCell?.Invoke(this, e);
        if (e.Cancel)
        {
          return false;
        }
      }
      oSheet.SetActiveCell(row, column);
      return true;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      Focus();
      if (e.Y >= ClientSize.Height - TabsHeight)
      {
        for (int i = 0; i < Sheets.Count; i++)
        {
          if (TabBounds(i).Contains(e.Location))
          {
            ActiveSheetIndex = i;
          }
        }
        return;
      }
      int r, c;
      if (e.Button == MouseButtons.Left && HitTest(e.Location, out r, out c) && MoveActiveCell(r, c))
      {
        // Ctrl+click adds a range only where the sheet allows several.
        if ((ModifierKeys & Keys.Control) == 0 || ActiveSheet.SelectionPolicy != Model.SelectionPolicy.MultiRange)
        {
          ActiveSheet.ClearSelection();
        }
        ActiveSheet.AddSelection(r, c, 1, 1);
        m_oDragStart = new Point(c, r);
      }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      int r, c;
      bool bHit = HitTest(e.Location, out r, out c);
      ShowTextTip(bHit, r, c);
      if (m_oDragStart.HasValue && e.Button == MouseButtons.Left && bHit && (SelectionBlockOptions & SelectionBlockOptions.Cells) != 0)
      {
        Point p = m_oDragStart.Value;
        ActiveSheet.RemoveLastSelection();
        ActiveSheet.AddSelection(Math.Min(p.Y, r), Math.Min(p.X, c), Math.Abs(p.Y - r) + 1, Math.Abs(p.X - c) + 1);
      }
    }

    // A cell whose text is wider than the cell shows its whole text in a tip under the mouse.
    private void ShowTextTip(bool bHit, int r, int c)
    {
      if (bHit && m_oTipCell == new Point(c, r))
      {
        return;
      }
      m_oTipCell = bHit ? new Point(c, r) : new Point(-1, -1);
      m_oTextTip.Hide(this);
      if (!bHit || TextTipPolicy == TextTipPolicy.Off || EditMode)
      {
        return;
      }
      SheetView oSheet = ActiveSheet;
      Rectangle rc = CellBounds(oSheet, r, c);
      if (oSheet.GetPreferredCellSize(r, c).Width > rc.Width)
      {
        m_oTextTip.InitialDelay = TextTipDelay;
        m_oTextTip.Show(oSheet.GetText(r, c), this, rc.Left, rc.Bottom);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      m_oDragStart = null;
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      m_oVScroll.Value = Math.Max(m_oVScroll.Minimum, Math.Min(m_oVScroll.Maximum, m_oVScroll.Value - Math.Sign(e.Delta) * 3));
      Invalidate();
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);
      StartCellEditing(null);
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      if (!e.Handled && !EditMode && !char.IsControl(e.KeyChar))
      {
        StartCellEditing(e.KeyChar.ToString());
        e.Handled = true;
      }
    }

    protected override bool IsInputKey(Keys keyData)
    {
      switch (keyData & Keys.KeyCode)
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
        case Keys.Return:
          return true;
      }
      return base.IsInputKey(keyData);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      Keystroke k = new Keystroke(keyData & Keys.KeyCode, keyData & Keys.Modifiers);
      object oAction = (Focused ? m_oFocusedMap.Get(k) : null) ?? (ContainsFocus ? m_oAncestorMap.Get(k) : null);
      // Of the actions the input maps hold, the stub carries out only MoveToNextRow, and a key
      // mapped to any other action is passed on as if unmapped, unlike Spread, which runs the
      // mapped action.
      if (oAction == SpreadActions.MoveToNextRow && ActiveSheet != null)
      {
        StopCellEditing();
        MoveActiveCell(ActiveSheet.ActiveRowIndex + 1, ActiveSheet.ActiveColumnIndex);
        return true;
      }
      if (EditMode && (keyData & Keys.KeyCode) == Keys.Escape)
      {
        CancelCellEditing();
        return true;
      }
      if (EditMode && (keyData & Keys.KeyCode) == Keys.F4)
      {
        m_oEditorType.ShowSubEditor();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      SheetView oSheet = ActiveSheet;
      if (e.Handled || oSheet == null || EditMode)
      {
        return;
      }
      int r = oSheet.ActiveRowIndex;
      int c = oSheet.ActiveColumnIndex;
      switch (e.KeyCode)
      {
        case Keys.Up: r--; break;
        case Keys.Down: r++; break;
        case Keys.Left: c--; break;
        case Keys.Right: c++; break;
        case Keys.F2: StartCellEditing(null); return;
        case Keys.C:
          if (e.Control)
          {
            CopySelection();
            e.Handled = true;
          }
          return;
        default: return;
      }
      // Moving by arrow key does not change the scroll bar values here, so the active cell can
      // leave the painted area; Spread scrolls to keep it in view.
      if (MoveActiveCell(r, c))
      {
        oSheet.ClearSelection();
        oSheet.AddSelection(r, c, 1, 1);
      }
      e.Handled = true;
    }

    /// <summary>
    /// Puts the selected cells (or the active cell) on the clipboard as tab-separated text, with the
    /// column labels above them unless ClipboardOptions is NoHeaders.
    /// </summary>
    private void CopySelection()
    {
      SheetView oSheet = ActiveSheet;
      if (oSheet == null || oSheet.RowCount == 0 || oSheet.ColumnCount == 0)
      {
        return;
      }
      CellRange oRange = oSheet.GetSelection(0) ?? new CellRange(oSheet.ActiveRowIndex, oSheet.ActiveColumnIndex, 1, 1);
      int r0 = oRange.Row < 0 ? 0 : oRange.Row;
      int c0 = oRange.Column < 0 ? 0 : oRange.Column;
      int r1 = oRange.RowCount < 0 ? oSheet.RowCount : Math.Min(oSheet.RowCount, r0 + oRange.RowCount);
      int c1 = oRange.ColumnCount < 0 ? oSheet.ColumnCount : Math.Min(oSheet.ColumnCount, c0 + oRange.ColumnCount);
      var oText = new System.Text.StringBuilder();
      if (ClipboardOptions != ClipboardOptions.NoHeaders)
      {
        for (int c = c0; c < c1; c++)
        {
          oText.Append(c > c0 ? "\t" : "").Append(oSheet.PeekColumn(c)?.Label ?? AutoText(oSheet.ColumnHeader.AutoText, c));
        }
        oText.Append("\r\n");
      }
      for (int r = r0; r < r1; r++)
      {
        for (int c = c0; c < c1; c++)
        {
          oText.Append(c > c0 ? "\t" : "").Append(oSheet.GetText(r, c));
        }
        oText.Append("\r\n");
      }
      Clipboard.SetText(oText.ToString());
    }

    private void StartCellEditing(string strTyped)
    {
      SheetView oSheet = ActiveSheet;
      if (oSheet == null || oSheet.RowCount == 0 || oSheet.ColumnCount == 0)
      {
        return;
      }
      int r = oSheet.ActiveRowIndex;
      int c = oSheet.ActiveColumnIndex;
      BaseCellType oType = oSheet.GetCellType(r, c);
      if ((oSheet.Protect && oSheet.GetLocked(r, c)) || oType.ReadOnly || oType.Static)
      {
        return;
      }
      m_oEditorType = oType;
      m_iEditRow = r;
      m_iEditColumn = c;
      m_oEditor = oType.GetEditorControl(oSheet.GetAppearance(r, c), 1f);
      oType.SetEditorValue(oSheet.GetValue(r, c));
      Rectangle rc = CellBounds(oSheet, r, c);
      m_oEditor.Bounds = new Rectangle(rc.X + 1, rc.Y + 1, Math.Max(10, rc.Width - 2), Math.Max(10, rc.Height - 2));
      ComboBox oCombo = m_oEditor as ComboBox;
      if (oCombo != null)
      {
        oCombo.SelectionChangeCommitted += OnComboCommitted;
      }
      Controls.Add(m_oEditor);
      m_oEditor.Focus();
      TextBox oText = m_oEditor as TextBox;
      if (oText != null && strTyped != null)
      {
        oText.Text = EditModeReplace || string.IsNullOrEmpty(oText.Text) ? strTyped : oText.Text + strTyped;
        oText.SelectionStart = oText.Text.Length;
      }
      m_oEditor.Leave += OnEditorLeave;
    }

    private void OnComboCommitted(object sender, EventArgs e)
    {
      int r = m_iEditRow;
      int c = m_iEditColumn;
      StopCellEditing();
      ComboSelChange?.Invoke(this, new EditorNotifyEventArgs(r, c));
    }

    private void OnEditorLeave(object sender, EventArgs e)
    {
      StopCellEditing();
    }

    /// <summary>Ends editing and puts the editor's value into the cell.</summary>
    private void StopCellEditing()
    {
      if (m_oEditor == null)
      {
        return;
      }
      Control oEditor = m_oEditor;
      m_oEditor = null;
      ActiveSheet?.SetValue(m_iEditRow, m_iEditColumn, m_oEditorType.GetEditorValue());
      RemoveEditor(oEditor);
    }

    private void CancelCellEditing()
    {
      if (m_oEditor == null)
      {
        return;
      }
      Control oEditor = m_oEditor;
      m_oEditor = null;
      RemoveEditor(oEditor);
    }

    private void RemoveEditor(Control oEditor)
    {
      oEditor.Leave -= OnEditorLeave;
      ComboBox oCombo = oEditor as ComboBox;
      if (oCombo != null)
      {
        oCombo.SelectionChangeCommitted -= OnComboCommitted;
      }
      Controls.Remove(oEditor);
      Focus();
      Invalidate();
    }
  }
}
