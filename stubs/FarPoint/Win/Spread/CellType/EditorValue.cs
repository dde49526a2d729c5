// Stand-in for FarPoint.Win.Spread.CellType.EditorValue (FarPoint Spread for WinForms): what a combo box
// cell stores as its value: the chosen item's index, its text or its item data.
namespace FarPoint.Win.Spread.CellType
{
  public enum EditorValue
  {
    Index,
    String,
    ItemData
  }
}
