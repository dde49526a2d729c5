/*
 * Extension methods that move ListView items one place up or down. Each overload turns its input
 * into item indices and passes them to one shared routine, which removes each item and inserts it
 * again one slot away.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
  public static class CListViewItemCollectionExtensions
  {
    public static void MoveUp(this ListView lv, ListView.SelectedListViewItemCollection oSelectedItems)
    {
      // Indices go in ascending order for up moves, so each item moves into a slot that was
      // already handled.
      RearrangeListViewItems(lv, oSelectedItems.Cast<ListViewItem>().Select(x => x.Index).ToArray(), -1);
    }
    public static void MoveUp(this ListView lv, ListView.SelectedIndexCollection oSelectedIdxs)
    {
      // The selected indices are copied to an array first, because removing and inserting items
      // changes the selection while the loop runs.
      var indices = new int[lv.SelectedIndices.Count];
      lv.SelectedIndices.CopyTo(indices, 0);
      RearrangeListViewItems(lv, indices, -1);
    }
    public static void MoveUp(this ListView lv, params int[] oIndices)
    {
      RearrangeListViewItems(lv, oIndices, -1);
    }

    public static void MoveDown(this ListView lv, ListView.SelectedListViewItemCollection oSelectedItems)
    {
      // Down moves work from the bottom index upward. For example, with 2 and 3 selected, 3 moves
      // to 4 first and then 2 moves to 3, so the two items keep their order.
      RearrangeListViewItems(lv, oSelectedItems.Cast<ListViewItem>().Select(x => x.Index).Reverse().ToArray(), 1);
    }
    public static void MoveDown(this ListView lv, ListView.SelectedIndexCollection oSelectedIdxs)
    {
      var indices = new int[lv.SelectedIndices.Count];
      lv.SelectedIndices.CopyTo(indices, 0);
      RearrangeListViewItems(lv, indices.Reverse(), 1);
    }
    public static void MoveDown(this ListView lv, params int[] oIndices)
    {
      RearrangeListViewItems(lv, oIndices.Reverse(), 1);
    }

    /// <summary>
    /// Indices are not checked: moving index 0 up or the last item down passes an out-of-range
    /// position to Insert.
    /// </summary>
    private static void RearrangeListViewItems(ListView lv, IEnumerable<int> oIndices, int iDirection)
    {
      lv.BeginUpdate();
      foreach (var oIdx in oIndices)
      {
        var oItem = lv.Items[oIdx];
        oItem.Remove();
        lv.Items.Insert(oIdx+iDirection, oItem);
        // Marks each moved item as selected again and scrolls it into view.
        oItem.Selected = true;
        oItem.EnsureVisible();
      }
      lv.EndUpdate();
      // Gives the ListView focus once the moves are done.
      lv.Select();
    }
  }
}
