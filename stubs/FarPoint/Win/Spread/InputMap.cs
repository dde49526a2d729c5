// Stand-in for FarPoint.Win.Spread.InputMap (FarPoint Spread for WinForms): which action a key runs in the
// grid.
using System.Collections.Generic;

namespace FarPoint.Win.Spread
{
  public class InputMap
  {
    private readonly Dictionary<Keystroke, object> m_oMap = new Dictionary<Keystroke, object>();

    public void Put(Keystroke keystroke, object action)
    {
      m_oMap[keystroke] = action;
    }

    public object Get(Keystroke keystroke)
    {
      object o;
      return m_oMap.TryGetValue(keystroke, out o) ? o : null;
    }
  }
}
