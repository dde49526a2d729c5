// Stand-in for FarPoint.Win.Spread.SpreadActions (FarPoint Spread for WinForms): the named actions a key can
// be mapped to in an InputMap.
namespace FarPoint.Win.Spread
{
  public static class SpreadActions
  {
    /// <summary>Ends editing and moves the active cell one row down.</summary>
    public static readonly object MoveToNextRow = "MoveToNextRow";
  }
}
