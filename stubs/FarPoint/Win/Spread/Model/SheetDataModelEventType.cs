// Stand-in for FarPoint.Win.Spread.Model.SheetDataModelEventType (FarPoint Spread for WinForms): what
// changed in a sheet's data model.
namespace FarPoint.Win.Spread.Model
{
  public enum SheetDataModelEventType
  {
    CellsUpdated,
    RowsAdded,
    RowsRemoved,
    ColumnsAdded,
    ColumnsRemoved,
    ModelChanged
  }
}
