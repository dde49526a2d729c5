/*
 * Supplies a check box cell that can be hidden one cell at a time, and a column that uses that
 * cell as its template. When Hide is true, the cell paints a flat button-face block in place of
 * the check box; its value is kept and only the drawing changes. Clone copies Hide, so cells
 * copied or created from a template keep the flag.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.Forms.Controls
{
    public class DataGridViewHideableCheckBoxCell : DataGridViewCheckBoxCell
    {
        public DataGridViewHideableCheckBoxCell() : base()
        {
            this.Hide = false;
        }

        public bool Hide { get; set; }

        /// <summary>
        /// The base clone creates an instance of this cell's own type, which makes the cast valid.
        /// Hide is then copied because the base class has no such property to copy.
        /// </summary>
        public override object Clone()
        {
            DataGridViewHideableCheckBoxCell newCell = (DataGridViewHideableCheckBoxCell)base.Clone();
            newCell.Hide = this.Hide;
            return newCell;
        }

        protected override void Paint(Graphics graphics,
            Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates elementState, object value, object formattedValue,
            string errorText, DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {

            if (this.Hide)
            {
                SolidBrush cellBackground = new SolidBrush(SystemColors.ButtonFace);
                // The fill stops one pixel short on the right and bottom edges, where the two
                // shadow lines are drawn next.
                Rectangle cellArea = new Rectangle(cellBounds.Left, cellBounds.Top, cellBounds.Width - 1, cellBounds.Height - 1);
                graphics.FillRectangle(cellBackground, cellArea);
                cellBackground.Color = SystemColors.ButtonShadow;
                cellBackground.Dispose();

                Pen cellBorder = new Pen(SystemColors.ButtonShadow);
                Point start = new Point(cellBounds.Left, cellBounds.Bottom - 1);
                Point end = new Point(cellBounds.Right - 1, cellBounds.Bottom - 1);
                graphics.DrawLine(cellBorder, start, end);
                // The second line runs down the right edge, from one pixel above the top to the
                // bottom.
                start.X = cellBounds.Right - 1;
                start.Y = cellBounds.Top - 1;
                end.X = cellBounds.Right - 1;
                end.Y = cellBounds.Bottom - 1;
                graphics.DrawLine(cellBorder, start, end);
                cellBorder.Dispose();
            }
            else
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex,
                    elementState, value, formattedValue,
                    errorText, cellStyle,
                    advancedBorderStyle, paintParts);
            }
        }
    }

    public class DataGridViewHideableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewHideableCheckBoxColumn()
            : base()
        {
            // New cells for this column are made from this template, so they all support Hide.
            this.CellTemplate = new DataGridViewHideableCheckBoxCell();
        }
    }
}
