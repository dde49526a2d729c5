/*
 * Turns a DataGridView into a grid of check boxes that toggle on a single click, with a context
 * menu that checks or unchecks every selected cell. Both constructors run InitializeComponent and
 * then InitializeGrid, which together wire the dirty-state commit, the mouse-down toggle and the
 * menu. Callers then build the columns and row headers with InitializeHeader or
 * InitializeHeaderSquare. Each of these clears the grid first and adds bool-typed check box
 * columns of the given type. The mouse handler and the private bHack flag work together so that a
 * double click does not toggle a cell twice.
 */
#region using

using System;
using System.Windows.Forms;

#endregion

namespace BRASATEC.Forms.Controls
{
    public class Checkgrid : DataGridView
    {
        #region members

        /// <summary>
        /// Context menu created in InitializeGrid and set as the grid's ContextMenuStrip; its two
        /// items call CheckSelected with true or false.
        /// </summary>
        protected ContextMenuStrip mnuCheck;
        /// <summary>
        /// Set after this class toggles a cell itself, so a second press of the same double click
        /// only clears the flag and toggles nothing.
        /// </summary>
        private bool bHack;
        private System.ComponentModel.IContainer components;

        #endregion

        #region construction

        public Checkgrid()
        {
            // This should always be a protected member since we are a derived
            // object, but doing so breaks the designer
            InitializeComponent();

            InitializeGrid();
        }

        /// <summary>
        /// Registers the grid with the given designer container, so it is disposed along with that
        /// container, then runs the same setup as the parameterless constructor.
        /// </summary>
        public Checkgrid(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();

            InitializeGrid();
        }

        /// <summary>
        /// Hooks CurrentCellDirtyStateChanged inside a BeginInit/EndInit pair and a layout
        /// suspension, in the shape of designer-generated setup.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.CurrentCellDirtyStateChanged += new System.EventHandler(this.Checkgrid_CurrentCellDirtyStateChanged);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region event handlers

        protected void mnuCheckCheck_Click(object sender, EventArgs e)
        {
            CheckSelected(true);
        }

        protected void mnuCheckUncheck_Click(object sender, EventArgs e)
        {
            CheckSelected(false);
        }

        /// <summary>
        /// Runs on every mouse press in a cell or header. Pressing a row header switches to
        /// row-header selection, and pressing a column header switches to column-header selection.
        /// The top-left corner (column -1, row -1) matches the first test, so it picks row-header
        /// selection.
        /// </summary>
        protected void dgv_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Determine whether which type of object is 
            // being clicked for selection.
            if (e.ColumnIndex == -1)
            {
                this.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            }
            else if (e.RowIndex == -1)
            {
                this.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
            }

            // Single click toggle for checkbox cells
            if (!bHack || e.Clicks == 1)
            {
                // Only a left click on a data cell can toggle. A click on the check box glyph
                // itself is left to the check box cell, which toggles it on its own. The test
                // below toggles only presses elsewhere in the cell, so the whole cell acts as the
                // box.
                if ((e.Button == System.Windows.Forms.MouseButtons.Left) && (e.ColumnIndex >= 0) && (e.RowIndex >= 0))
                {
                    if (!this[e.ColumnIndex, e.RowIndex].GetContentBounds(e.RowIndex).Contains(e.Location))
                    {
                        // The edit begun by this press is ended first; ending it later would write
                        // the old check state back. A null value counts as unchecked.
                        this.EndEdit();
                        this[e.ColumnIndex, e.RowIndex].Value = !(bool)(this[e.ColumnIndex, e.RowIndex].Value ?? false);
                        // UpdateCellValue makes the grid redraw the cell with its new value at
                        // once.
                        this.UpdateCellValue(e.ColumnIndex, e.RowIndex);
                        bHack = true;
                    }
                }
            }
            else
            {
                // Reached only by a press with more than one click after this handler has toggled
                // a cell, such as the second press of a double click. It clears the flag and
                // leaves the value alone. Single presses never clear the flag, so it stays set
                // until such a press arrives.
                bHack = false;
            }
        }

        private void Checkgrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a check box edit as soon as it turns dirty, so Value holds the new state
            // right after the click rather than when the cell is left. The type test is exact, so
            // cells of a type derived from DataGridViewCheckBoxCell are not committed here.
            if (this.CurrentCell.GetType() == typeof(DataGridViewCheckBoxCell))
            {
                //CommitEdit and therefore CheckboxAction, for current checkbox cell
                this.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.Commit);
            }
        }

        #endregion

        #region public members

        /// <summary>
        /// Creates grid header.
        /// </summary>
        public void InitializeHeader<T>(string[] RowHeaderNames, string[] ColumnHeaderNames)
            where T : DataGridViewCheckBoxColumn, new()
        {
            // One style object is shared by every header cell this method sets, so changing it
            // later changes all of them.
            DataGridViewCellStyle oHeaderStyle = new DataGridViewCellStyle();
            oHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;

            // Setting both counts to zero removes all rows and columns, so the grid holds only
            // what this call adds and Columns.Add returns positions counting from zero.
            this.RowCount = 0;
            this.ColumnCount = 0;

            foreach (string ColumnName in ColumnHeaderNames)
            {
                T oColumn = new T();
                int c = this.Columns.Add(oColumn);
                // The width is six pixels per character of the header text, so a column named
                // "Speed" gets 30 pixels.
                this.Columns[c].Width = 6 * ColumnName.Length;
                this.Columns[c].HeaderCell.Value = ColumnName;
                this.Columns[c].ToolTipText = ColumnName;
                this.Columns[c].HeaderCell.Style = oHeaderStyle;// centers the text in the header cell
                // Declares the column's values as bool, the type the mouse toggle casts each value
                // to.
                this.Columns[c].ValueType = typeof(bool);
            }

            // Rows are created only after all columns exist, one per row name, and each row gets
            // its name as header text and tooltip.
            this.RowCount = RowHeaderNames.Length;
            for (int r = 0; r < this.RowCount; r++)
            {
                this.Rows[r].HeaderCell.Value = RowHeaderNames[r];
                this.Rows[r].HeaderCell.ToolTipText = RowHeaderNames[r];
                this.Rows[r].HeaderCell.Style = oHeaderStyle;// centers the text in the header cell
            }
        }

        /// <summary>
        /// Builds a square matrix with one check box column and one row per name.
        /// </summary>
        public void InitializeHeaderSquare<T>(string[] oAttNames)
            where T : DataGridViewCheckBoxColumn, new()
        {
            int iNum = oAttNames.Length;
            // Every header and cell gets the same size: a share of the grid height, with one share
            // kept for the header, but never less than 50 pixels. A 400-pixel grid with 3 names
            // gives 400 / 4 - 1 = 99, while a 200-pixel grid with 5 names gives 32, which is
            // raised to 50.
            int oItemHeight = Math.Max(50, this.Height / (iNum + 1) - 1);

            this.RowHeadersWidth = oItemHeight;

            this.ColumnHeadersHeight = oItemHeight;

            // The row template height is set before any rows are created, so every new row takes
            // it.
            this.RowTemplate.Height = oItemHeight;

            DataGridViewCellStyle oHeaderStyle = new DataGridViewCellStyle();
            oHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;

            this.RowCount = 0;
            this.ColumnCount = 0;

            if (iNum > 0)
            {
                // The grid is cleared first, so Columns[c] is the new column.
                for (int c = 0; c < iNum; c++)
                {
                    T dgvItem = new T();
                    this.Columns.Add(dgvItem);
                    this.Columns[c].Width = oItemHeight;

                    string oLabel = oAttNames[c];
                    this.Columns[c].HeaderCell.Value = oLabel;
                    this.Columns[c].HeaderCell.ToolTipText = oLabel;
                    this.Columns[c].HeaderCell.Style = oHeaderStyle;
                    this.Columns[c].ValueType = typeof(bool);
                }
            }
            else
            {
                this.ColumnCount = 0;
            }

            this.RowCount = iNum;
            for (int r = 0; r < this.RowCount; r++)
            {
                // Row headers copy the column header texts, so the row and the column with the
                // same index carry the same name.
                this.Rows[r].HeaderCell.Value = this.Columns[r].HeaderText;
                this.Rows[r].HeaderCell.ToolTipText = this.Columns[r].HeaderText;
                this.Rows[r].HeaderCell.Style = oHeaderStyle;
            }
        }

        #endregion

        #region protected members

        /// <summary>
        /// Sets every selected cell to the given value, whatever its column, and redraws each one.
        /// RefreshEdit then reloads the editing control if a cell is being edited, so that control
        /// does not keep showing the old state.
        /// </summary>
        protected void CheckSelected(bool bCheck)
        {
            foreach (DataGridViewCell oCell in this.SelectedCells)
            {
                oCell.Value = bCheck;
                this.UpdateCellValue(oCell.ColumnIndex, oCell.RowIndex);
            }

            this.RefreshEdit();
        }

        /// <summary>
        /// Called by both constructors after InitializeComponent. It builds the context menu, hooks
        /// the single-click toggle and fixes the grid options.
        /// </summary>
        protected void InitializeGrid()
        {
            // Context menu
            this.mnuCheck = new ContextMenuStrip();

            ToolStripItem mnuItem_Check = new ToolStripMenuItem("Check Selected Cells");
            mnuItem_Check.Click += new EventHandler(mnuCheckCheck_Click);
            this.mnuCheck.Items.Add(mnuItem_Check);

            ToolStripItem mnuItem_Uncheck = new ToolStripMenuItem("Uncheck Selected Cells");
            mnuItem_Uncheck.Click += new EventHandler(mnuCheckUncheck_Click);
            this.mnuCheck.Items.Add(mnuItem_Uncheck);

            this.ContextMenuStrip = this.mnuCheck;

            // Select check boxes
            this.CellMouseDown += new DataGridViewCellMouseEventHandler(dgv_CellMouseDown);

            // Clipboard copies leave out header text. Users cannot add or delete rows, so the grid
            // keeps exactly the rows the header methods create.
            this.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.ShowEditingIcon = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            this.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
        }

        /// <summary>
        /// Does nothing and does not call the base method, so handlers of the RowPostPaint event
        /// are not invoked for this grid.
        /// </summary>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer components container when disposing and when it exists, then
        /// disposes the grid itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
