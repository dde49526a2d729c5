/*
 * Spread cell editor that hosts a single-line ActiproSoftware SyntaxEditor with bracket
 * highlighting and no margins or scroll bars. Through IEditor the host obtains the editor control,
 * loads the cell value with SetEditorValue and reads the text back with GetEditorValue.
 * CancelEditing and StopEditing only raise the matching events. Serialization writes and reads
 * nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using ActiproSoftware.SyntaxEditor;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using Appearance = FarPoint.Win.Spread.Appearance;

namespace BRASATEC.ZaldeVia {
	[Serializable]
	public class SyntaxCellEditor : ISerializable, IEditor {
		public SyntaxCellEditor() {}

		public SyntaxCellEditor(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		) {}

		/// <summary>
		/// Field initializers run in every constructor, including the deserialization one, so each
		/// instance, deserialized or not, gets a fresh editor with the default language.
		/// </summary>
		[NonSerialized]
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

		#region IEditor implementation
		public Control GetEditorControl(Appearance appearance, float zoomFactor) {
			return m_oEditor;
		}
		public object GetEditorValue() {
			return m_oEditor.Text;
		}
		public void ShowSubEditor() {
		}
		/// <summary>
		/// Null clears the text; any other value is shown through its ToString.
		/// </summary>
		public void SetEditorValue(object value) {
			if (value == null) {
				m_oEditor.ResetText();
			} else {
				m_oEditor.Text = value.ToString();
			}
		}
		/// <summary>
		/// When a keystroke started editing, it is turned into a character and written over the
		/// selection. With selectAll that character replaces the whole text.
		/// </summary>
		public void StartEditing(EventArgs e, bool selectAll, bool autoClipboard) {
			if (selectAll) {
				m_oEditor.SelectedView.Selection.SelectAll();
			}
			KeyEventArgs ke = e as KeyEventArgs;
			if(ke != null) {
				m_oEditor.SelectedView.ReplaceSelectedText(
					DocumentModificationType.AppendText,
					NativeMethods.KeyToChar((uint) ke.KeyValue).ToString()
				);
			}
		}
		public void CancelEditing() {
			if (EditingCanceled != null) {
				EditingCanceled(m_oEditor, EventArgs.Empty);
			}
		}
		/// <summary>
		/// Reports true only when an EditingStopped handler is attached.
		/// </summary>
		public bool StopEditing() {
			if (EditingStopped != null) {
				EditingStopped(m_oEditor, EventArgs.Empty);
				return true;
			}
			return false;
		}
		public bool IsReservedKey(KeyEventArgs e) {
			return false;
		}
		public object IsReservedLocation(Graphics g, int x, int y, Rectangle rc, Appearance appearance, object value, float zoomFactor) {
			return null;
		}
		public bool IsValid(object value) {
			return true;
		}
		public Cursor GetReservedCursor(object o) {
			return null;
		}
		/// <summary>
		/// Keeps whatever size the editor control already has.
		/// </summary>
		public Size GetPreferredSize(Control editor) {
			return editor.Size;
		}
		#endregion
		
		#region IEditor implementation
		public event EventHandler EditingCanceled;
		public event EventHandler EditingStopped;
		#endregion
		
		#region ISerializable implementation
		public void GetObjectData(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		) {
		}
		#endregion
	}
}
