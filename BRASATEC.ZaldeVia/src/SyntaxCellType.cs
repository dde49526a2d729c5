/*
 * Spread cell type that edits and paints cells with one shared single-line SyntaxEditor. Painting
 * loads each cell's value into that same editor, renders it to a bitmap and draws the bitmap into
 * the cell, so the control returned by GetEditorControl holds whichever value was last painted or
 * set. Values are kept as plain strings: Format turns null into an empty string, and Parse returns
 * its input unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using Appearance = FarPoint.Win.Spread.Appearance;

namespace BRASATEC.ZaldeVia {
	class SyntaxCellType: BaseCellType {
		private readonly SyntaxEditor m_oEditor = new SyntaxEditor {
			Document = { Multiline = false },
			BracketHighlightingInclusive = true,
			BracketHighlightingVisible = true,
			IndicatorMarginVisible = false,
			SelectionMarginWidth = 0,
			ScrollBarType = ScrollBarType.Neither
		};

		public SyntaxLanguage Language {
			get {
				return m_oEditor.Document.Language;
			}
			set {
				m_oEditor.Document.Language = value;
			}
		}

		#region BaseCellType implementation
		public override Control GetEditorControl(Appearance appearance, float zoomFactor) {
			return m_oEditor;
		}
		public override object GetEditorValue() {
			return m_oEditor.Text;
		}
		public override void ShowSubEditor() {
		}
		public override void SetEditorValue(object value) {
			if (value == null) {
				m_oEditor.ResetText();
			} else {
				m_oEditor.Text = value.ToString();
			}
		}
		/// <summary>
		/// Measure runs on the editor, but the requested size is returned unchanged.
		/// </summary>
		public override Size GetPreferredSize(Graphics g, Size size, Appearance appearance, object value, float zoomFactor) {
			m_oEditor.Measure(g, size);
			return size;
		}
		public override void PaintCell(Graphics g, Rectangle r, Appearance appearance, object value, bool isSelected, bool isLocked, float zoomFactor) {
			SetEditorValue(value);
			// The bitmap is 5 pixels smaller than the cell in each dimension, and DrawImage
			// stretches it back to fill r.
			using (Bitmap bmp = new Bitmap(r.Width - 5, r.Height - 5)) {
				m_oEditor.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
				g.DrawImage(bmp, r);
			}
		}
		public override bool CanOverflow() {
			return true;
		}
		public override bool CanBeOverflown() {
			return true;
		}
		public override string Format(object o) {
			if(o != null) {
				return o.ToString();
			}
			return "";
		}
		public override object Parse(string s) {
			return s;
		}
		#endregion
	}
}
