/*
 * Tree node for the navigation tree that carries an optional status line, a MultiPanelPage, two
 * callbacks and a per-node property bag. NavigationTreeView draws the status under the node text,
 * raises Verify through OnVerify from VerifySelectedNode, and raises Save through OnSave on each
 * root node.
 */
using System;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;
using System.Collections.Generic;
namespace BRASATEC.ZaldeVia {
	public class NavigationTreeNode: TreeNode {
		public string Status {
			get; set;
		}

        public event TreeViewCancelEventHandler Verify;

		public event EventHandler Save;
		public void OnSave(EventArgs e){
			if(this.Save != null){
				Save(this, e);
			}
		}

		public MultiPanelPage Panel {
			get;
			set;
		}

		public Action Reset {
			get;
			set;
		}

		public Action<NavigationTreeNode> NavigationUpdate {
			get;
			set;
		}

		/// <summary>
		/// Created empty in the constructor and only settable from inside the class, so callers can
		/// add entries without a null check.
		/// </summary>
		public Dictionary<string, Object> PropertyBag {
			get;
			private set;
		}

		public void FireNavigationUpdate() {
			if (this.NavigationUpdate != null) {
				NavigationUpdate(this);
			}
		}

        public void OnVerify(TreeViewCancelEventArgs e) {
            if (this.Verify != null) {
                Verify(this, e);
            }
        }

		public NavigationTreeNode() : base() {
			PropertyBag = new Dictionary<string, object>();
		}
	}
}
