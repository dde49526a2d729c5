using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
  /// <summary>
  /// The data of a ListItemClickHandler event: the indices of the list items selected when the
  /// user clicked.
  /// </summary>
  public sealed class ListItemClickEventArgs
  {
    public List<int> SelectedIndices { get; private set; }
    public ListItemClickEventArgs(IEnumerable<int> oSelectedIndices)
    {
      // Copies the indices, so later changes to the source sequence do not affect this list.
      SelectedIndices = new List<int>(oSelectedIndices);
    }
  }
}
