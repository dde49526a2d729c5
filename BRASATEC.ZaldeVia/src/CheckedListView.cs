/*
 * Makes a single-select list view whose check boxes toggle when an item is chosen. Selecting an
 * item toggles it in OnSelectedIndexChanged and sets a flag so the click that caused the selection
 * doesn't toggle it again. Clicking an already selected item toggles it in OnMouseClick, and
 * navigation keys set a second flag so the selection change they cause toggles nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public class CheckedListView : ListView
    {
        private bool m_bIgnoreCheckOnSelect;
        /// <summary>
        /// Set after a selection change toggled an item; the next mouse click reads and clears it.
        /// For example, clicking an unchecked, unselected item checks it in the selection handler,
        /// and the click handler then skips its own toggle; a second click on the now selected item
        /// unchecks it.
        /// </summary>
        private bool m_bIgnoreCheckOnMouseClick;
        private IContainer components;

        public CheckedListView()
        {
            InitializeComponent();

            CheckBoxes = true;
            MultiSelect = false;
            HideSelection = false;
        }

        public CheckedListView(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }


        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            try
            {
                if (SelectedItems.Count > 0)
                {
                    bool save = m_bIgnoreCheckOnSelect;
                    m_bIgnoreCheckOnSelect = false;

                    // The flag is cleared before returning, so one key press suppresses one
                    // toggle; a change that leaves nothing selected keeps the flag set.
                    if (save)
                        return;
                    SelectedItems[0].Checked = !SelectedItems[0].Checked;
                    m_bIgnoreCheckOnMouseClick = true;
                }
            }
            finally
            {
                base.OnSelectedIndexChanged(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.End:
                    case Keys.Home:
                    case Keys.Up:
                    case Keys.Down:
                        m_bIgnoreCheckOnSelect = true;
                        break;
                }
            }
            finally
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            FocusedItem.Checked = !FocusedItem.Checked;
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            bool save = m_bIgnoreCheckOnMouseClick;
            m_bIgnoreCheckOnMouseClick = false;

            ListViewItem oItem = GetItemAt(e.X, e.Y);
            if (oItem != null && oItem.Selected && !save)
            {
                oItem.Checked = !oItem.Checked;
                return;
            }

            base.OnMouseClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
