/*
 * Provides a combo box cell that stores an item's position number while the grid shows the item's
 * name. Items are KeyValuePair<string, int> pairs whose Value is the item count at the time the
 * pair was added, so names added as "Low", "Mid" and "High" get 0, 1 and 2. Formatting looks a
 * number up to find its name, and parsing looks a name up to find its number. Both fall back to
 * the base cell when no pair matches. The column forwards its add methods to its cell template.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRASATEC.Forms.Controls
{
    public class DataGridViewIndexableComboBoxCell : DataGridViewComboBoxCell
    {
        public DataGridViewIndexableComboBoxCell()
            : base()
        {
            // Key is the shown name and Value the stored index, matching the pairs that
            // AddIndexableItem puts into Items.
            this.DisplayMember = "Key";
            this.ValueMember = "Value";
        }

        // Under Mono the grid's combo cell applies DisplayMember and ValueMember to a DataSource
        // only, not to Items, so this cell shows the name of its index, parses a chosen name back
        // to its index, and has its drop-down list and select the names.
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // Every entry in Items must be a KeyValuePair<string, int>, since the loop casts each
            // one. A value that is not an int matches no pair and is passed to the base.
            foreach (KeyValuePair<string, int> item in this.Items)
            {
                if (value is int && item.Value == (int)value)
                {
                    return item.Key;
                }
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            foreach (KeyValuePair<string, int> item in this.Items)
            {
                // Names are compared exactly, and a formatted value that is not a string matches
                // nothing.
                if (item.Key == formattedValue as string)
                {
                    return item.Value;
                }
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ComboBox editor = (ComboBox)this.DataGridView.EditingControl;
            editor.DisplayMember = this.DisplayMember;
            // Selects the list entry whose name equals the cell's shown text. FindStringExact
            // gives -1 when no entry matches, which leaves nothing selected.
            editor.SelectedIndex = editor.FindStringExact(initialFormattedValue as string);
        }

        public int AddIndexableItem(string item)
        {
            // The new index is the current item count, so it equals the item's position as long as
            // Items holds only pairs added here.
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
            // Items go into the template cell, which is cast because CellTemplate is typed as a
            // plain cell.
            return ((DataGridViewIndexableComboBoxCell)this.CellTemplate).AddIndexableItem(item);
        }

        public void AddIndexableRange(params string[] items)
        {
            ((DataGridViewIndexableComboBoxCell)this.CellTemplate).AddIndexableRange(items);
        }
    }
}
