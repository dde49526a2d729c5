// Stand-in for FarPoint.Win.Spread.CellType.BaseCellType (FarPoint Spread for WinForms): the base of every
// cell type. It turns a cell's value into its text and back (Format/Parse), paints the cell and supplies
// the control the cell is edited in.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FarPoint.Win.Spread.CellType
{
  public class BaseCellType
  {
    private TextBox m_oTextEditor;

    public virtual bool ReadOnly { get; set; }
    public virtual bool Static { get; set; }

    public virtual string Format(object o)
    {
      return o == null ? "" : Convert.ToString(o);
    }

    public virtual object Parse(string s)
    {
      return s;
    }

    public virtual Control GetEditorControl(Appearance appearance, float zoomFactor)
    {
      if (m_oTextEditor == null)
      {
        m_oTextEditor = new TextBox { BorderStyle = BorderStyle.None };
      }
      if (appearance != null && appearance.Font != null)
      {
        m_oTextEditor.Font = appearance.Font;
      }
      return m_oTextEditor;
    }

    public virtual object GetEditorValue()
    {
      return m_oTextEditor == null ? null : Parse(m_oTextEditor.Text);
    }

    public virtual void SetEditorValue(object value)
    {
      GetEditorControl(null, 1f).Text = Format(value);
    }

    /// <summary>Opens the editor's drop-down part; the text editor has none, so it takes the focus.</summary>
    public virtual void ShowSubEditor()
    {
      m_oTextEditor?.Focus();
    }

    public virtual Size GetPreferredSize(Graphics g, Size size, Appearance appearance, object value, float zoomFactor)
    {
      Font font = appearance != null && appearance.Font != null ? appearance.Font : Control.DefaultFont;
      Size oText = TextRenderer.MeasureText(g, Format(value), font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPrefix);
      return new Size(oText.Width + 4, oText.Height + 4);
    }

    public virtual void PaintCell(Graphics g, Rectangle r, Appearance appearance, object value, bool isSelected, bool isLocked, float zoomFactor)
    {
      Font font = appearance.Font ?? Control.DefaultFont;
      TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis;
      switch (appearance.HorizontalAlignment)
      {
        case CellHorizontalAlignment.Center: flags |= TextFormatFlags.HorizontalCenter; break;
        case CellHorizontalAlignment.Right: flags |= TextFormatFlags.Right; break;
      }
      switch (appearance.VerticalAlignment)
      {
        case CellVerticalAlignment.Top: flags |= TextFormatFlags.Top; break;
        case CellVerticalAlignment.Center: flags |= TextFormatFlags.VerticalCenter; break;
        default: flags |= TextFormatFlags.Bottom; break;
      }
      flags |= appearance.WordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine;
      Rectangle rText = new Rectangle(r.X + 2, r.Y + 1, Math.Max(0, r.Width - 4), Math.Max(0, r.Height - 2));
      TextRenderer.DrawText(g, Format(value), font, rText, appearance.ForeColor, flags);
    }

    public virtual bool CanOverflow()
    {
      return true;
    }

    public virtual bool CanBeOverflown()
    {
      return true;
    }
  }
}
