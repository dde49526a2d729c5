using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// Combo cell whose items are name and index pairs. The grid shows the name and stores the
    /// index as the cell value.
    /// </summary>
    public class DataGridViewIndexableComboBoxCell : DataGridViewComboBoxCell
    {
        public DataGridViewIndexableComboBoxCell()
            : base()
        {
            this.DisplayMember = "Key";
            this.ValueMember = "Value";
        }

        public int AddIndexableItem(string item)
        {
            // The index is the item count before the add. Adding "No" and then "Yes" stores 0 and
            // 1, as long as items are added only through these methods.
            int nextValue = this.Items.Count;
            return this.Items.Add(new KeyValuePair<string, int>(item, nextValue));
        }

        public void AddIndexableRange(params string[] items)
        {
            foreach (string item in items)
            {
                this.AddIndexableItem(item);
            }
        }
    }

    public class DataGridViewIndexableComboBoxColumn : DataGridViewComboBoxColumn
    {
        public DataGridViewIndexableComboBoxColumn()
        {
            this.CellTemplate = new DataGridViewIndexableComboBoxCell();
        }

        public int AddIndexableItem(string item)
        {
            // Items go to the template that new cells are cloned from, so they should be added
            // before rows are created.
            return ((DataGridViewIndexableComboBoxCell)this.CellTemplate).AddIndexableItem(item);
        }

        public void AddIndexableRange(params string[] items)
        {
            ((DataGridViewIndexableComboBoxCell)this.CellTemplate).AddIndexableRange(items);
        }
    }
}
