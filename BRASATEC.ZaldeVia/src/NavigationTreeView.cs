/*
 * Owner-drawn TreeView that draws each NavigationTreeNode with a non-empty Status as two lines,
 * the node text above an indented grey status, and leaves every other node to default drawing.
 * AddNode builds and appends root nodes, VerifySelectedNode lets the selected node's Verify
 * handlers veto, and Save raises Save on each root node. Construction switches on owner drawing,
 * and handle creation adds extra native tree styles.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia {
	public class NavigationTreeView: TreeView {
		private IContainer components;

		#region Constructors
		public NavigationTreeView() {
			InitializeComponent();
			InitializeSettings();
		}

		public NavigationTreeView(IContainer container) {
			/// Necessary for Windows.Forms Class Composition Designer support
			container.Add(this);
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			InitializeSettings();
		}
		#endregion
		
		/// <summary>
		/// Always appends to the root collection. A null text falls back to key, and -1 or an empty
		/// image key means "not given"; a given index wins over a given image key, for both the
		/// normal and the selected image.
		/// </summary>
		public NavigationTreeNode AddNode(
			string key = "",
			string text = null,
			string status = "",
			int imageIndex = -1,
			string imageKey = null,
			int selectedImageIndex = -1,
			string selectedImageKey = null
		) {
			NavigationTreeNode node = new NavigationTreeNode {
				Text = text ?? key,
				Name = key,
				Status = status
			};
			if (imageIndex != -1) {
				node.ImageIndex = imageIndex;
			} else if (!string.IsNullOrEmpty(imageKey)) {
				node.ImageKey = imageKey;
			}
			if (selectedImageIndex != -1) {
				node.SelectedImageIndex = selectedImageIndex;
			} else if (!string.IsNullOrEmpty(selectedImageKey)) {
				node.SelectedImageKey = selectedImageKey;
			}
			Nodes.Add(node);
			return node;
		}

		#region PublicProperties
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NavigationTreeNode SelectedNavigationNode {
			get {
				return SelectedNode as NavigationTreeNode;
			}
		}
		#endregion

		/// <summary>
		/// Returns true when nothing is selected or the selection isn't a NavigationTreeNode;
		/// otherwise returns false once any Verify handler has set Cancel on the shared args.
		/// </summary>
		public bool VerifySelectedNode() {
			NavigationTreeNode oNode = SelectedNode as NavigationTreeNode;
			if(oNode != null) {
				TreeViewCancelEventArgs oArgs = new TreeViewCancelEventArgs(SelectedNode, false, TreeViewAction.Unknown);
        		oNode.OnVerify(oArgs);
				return !oArgs.Cancel;
			}
			return true;
		}

		protected override void OnHandleCreated(EventArgs e) {
			// TVS_EX_DOUBLEBUFFER(0x0004) | TVS_EX_FADEINOUTEXPANDOS(0x0040)
			var tvStyle = (int)NativeMethods.SendMessage(this.Handle, 0x112D, IntPtr.Zero, IntPtr.Zero);
			// The value returned by the first message is ORed with the two flags named above and
			// sent back as both parameters, which keeps any styles already set. This runs before
			// base.OnHandleCreated, so HandleCreated subscribers already see the styles.
			tvStyle = tvStyle | 0x0004 | 0x0040;
			NativeMethods.SendMessage(this.Handle, 0x112C, (IntPtr)tvStyle, (IntPtr)tvStyle);
			base.OnHandleCreated(e);
		}

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x02000000;
				return cp;
			}
		}

		protected override void OnDrawNode(DrawTreeNodeEventArgs e) {
			if (e.Bounds.IsEmpty) {
				return;
			}
			bool nodeFocused = (e.State & TreeNodeStates.Focused) == TreeNodeStates.Focused;
			bool nodeSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;
			NavigationTreeNode node = e.Node as NavigationTreeNode;
			// Each line is measured single-line within half the bounds' height. ItemHeight then
			// grows, never shrinks, to hold both lines: heights of 15 and 15 make it at least 30,
			// and that height applies to every row of the tree.
			if (node != null && !string.IsNullOrEmpty(node.Status)) {
				Size half = new Size(e.Bounds.Width, e.Bounds.Height/2);
				Size size1 = TextRenderer.MeasureText(e.Graphics, node.Text, Font, half, TextFormatFlags.SingleLine);
				Size size2 = TextRenderer.MeasureText(e.Graphics, "    " + node.Status, Font, half, TextFormatFlags.SingleLine);
                ItemHeight = Math.Max(size1.Height + size2.Height, ItemHeight);
				Rectangle r1 = new Rectangle(e.Bounds.Location, size1);
				// The status rectangle starts at the node's own left edge, directly below the text
				// line; the four leading spaces give its indent.
				Rectangle r2 = new Rectangle(e.Node.Bounds.X, e.Node.Bounds.Y + size1.Height, size2.Width, size2.Height);
				// A focused and selected row uses highlight text with a light grey status; any
				// other row uses the node's fore colour with a grey status.
				var color1 = nodeFocused && nodeSelected ? SystemColors.HighlightText : e.Node.ForeColor;
				var color2 = nodeFocused && nodeSelected ? Color.Gainsboro : Color.Gray;
				// Mono paints no selection behind owner-drawn text, so the selected entry gets its highlight here.
				if (nodeFocused && nodeSelected) e.Graphics.FillRectangle(SystemBrushes.Highlight, Rectangle.Union(r1, r2));
				TextRenderer.DrawText(
					e.Graphics, node.Text, Font, r1,
					color1, e.Node.BackColor, TextFormatFlags.SingleLine
				);
				TextRenderer.DrawText(
					e.Graphics, "    " + node.Status, Font, r2,
					color2, e.Node.BackColor, TextFormatFlags.SingleLine
				);
			} else {
				e.DrawDefault = true;
				base.OnDrawNode(e);
			}
		}

		#region PrivateMethods
		private void InitializeSettings() {
			try {
				// OwnerDrawText is what makes the control call OnDrawNode. An exception from any
				// setter is swallowed and leaves the settings after it unapplied.
				DrawMode = TreeViewDrawMode.OwnerDrawText;
				HideSelection = false;
				ShowLines = false;
				ShowRootLines = false;
			}catch(Exception) {}
		}

		private void InitializeComponent() {
			components = new Container();
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Walks only the root nodes. The foreach casts each one to NavigationTreeNode, so a root
		/// node of another type throws InvalidCastException.
		/// </summary>
		internal void Save() {
			foreach (NavigationTreeNode node in Nodes) {
				node.OnSave(new EventArgs());
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
