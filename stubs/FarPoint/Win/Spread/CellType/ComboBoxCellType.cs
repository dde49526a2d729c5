// Stand-in for FarPoint.Win.Spread.CellType.ComboBoxCellType (FarPoint Spread for WinForms): a cell edited
// by choosing one of its Items; EditorValue says whether the cell stores the item's index or its text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FarPoint.Win.Spread.CellType
{
  public class ComboBoxCellType : BaseCellType
  {
    private ComboBox m_oEditor;

    public ComboBoxCellType()
    {
      Items = new string[0];
    }

    public string[] Items { get; set; }
    public EditorValue EditorValue { get; set; }

    public override string Format(object o)
    {
      if (o == null)
      {
        return "";
      }
      if (EditorValue == EditorValue.Index)
      {
        int i;
        if (int.TryParse(Convert.ToString(o), out i))
        {
          return i >= 0 && i < Items.Length ? Items[i] : "";
        }
      }
      return Convert.ToString(o);
    }

    public override object Parse(string s)
    {
      int i = Array.IndexOf(Items, s);
      if (EditorValue == EditorValue.Index)
      {
        return i;
      }
      return i < 0 ? "-1" : s;
    }

    public override Control GetEditorControl(Appearance appearance, float zoomFactor)
    {
      if (m_oEditor == null)
      {
        m_oEditor = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
      }
      m_oEditor.Items.Clear();
      m_oEditor.Items.AddRange(Items);
      return m_oEditor;
    }

    public override object GetEditorValue()
    {
      if (m_oEditor == null)
      {
        return null;
      }
      return EditorValue == EditorValue.Index ? (object)m_oEditor.SelectedIndex : Parse(Convert.ToString(m_oEditor.SelectedItem));
    }

    public override void SetEditorValue(object value)
    {
      ComboBox oEditor = (ComboBox)GetEditorControl(null, 1f);
      oEditor.SelectedIndex = Array.IndexOf(Items, Format(value));
    }
  }
}
