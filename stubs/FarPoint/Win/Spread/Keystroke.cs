// Stand-in for FarPoint.Win.Spread.Keystroke (FarPoint Spread for WinForms): a key with its modifiers, the
// key of an InputMap entry.
using System.Windows.Forms;

namespace FarPoint.Win.Spread
{
  public class Keystroke
  {
    public Keystroke(Keys keyCode, Keys modifiers)
    {
      KeyCode = keyCode;
      Modifiers = modifiers;
    }

    public Keys KeyCode { get; }
    public Keys Modifiers { get; }

    public override bool Equals(object obj)
    {
      Keystroke k = obj as Keystroke;
      return k != null && k.KeyCode == KeyCode && k.Modifiers == Modifiers;
    }

    public override int GetHashCode()
    {
      return (int)KeyCode ^ ((int)Modifiers >> 8);
    }
  }
}
