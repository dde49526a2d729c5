// Stand-in for FarPoint.Win.Spread.CellType.EditorValue (FarPoint Spread for WinForms): what a combo box
// cell stores as its value: the chosen item's index or its text.
namespace FarPoint.Win.Spread.CellType
{
  public enum EditorValue
  {
    Index,
    String
  }
}
