using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A titled group of captioned fields that the user opens and closes by clicking its title.
    /// Closed hides the fields and leaves only the title; the question settings panels keep each
    /// group's state in the form settings.
    /// </summary>
    public class CollapsibleGroup : UserControl
    {
        private readonly Button cmdTitle;
        private readonly TableLayoutPanel tblFields;
        private string m_strTitle = "";
        private bool m_bClosed;

        public CollapsibleGroup(string strTitle)
        {
            cmdTitle = new Button
            {
                Dock = DockStyle.Top,
                Height = 24,
                FlatStyle = FlatStyle.Flat,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold),
                BackColor = SystemColors.ControlLight
            };
            tblFields = new TableLayoutPanel
            {
                Dock = DockStyle.Top,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 2,
                Padding = new Padding(12, 4, 4, 8)
            };
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180));
            tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            Controls.Add(tblFields);
            Controls.Add(cmdTitle);
            Dock = DockStyle.Top;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            cmdTitle.Click += (sender, e) => Closed = !Closed;
            Title = strTitle;
        }

        [DefaultValue("")]
        public string Title
        {
            get { return m_strTitle; }
            set
            {
                m_strTitle = value ?? "";
                ShowTitle();
            }
        }

        /// <summary>
        /// True when only the title shows.
        /// </summary>
        [DefaultValue(false)]
        public bool Closed
        {
            get { return m_bClosed; }
            set
            {
                m_bClosed = value;
                tblFields.Visible = !value;
                ShowTitle();
            }
        }

        /// <summary>
        /// Adds a field below the previous one with its caption beside it and returns the caption
        /// label.
        /// </summary>
        public Label AddField(string strCaption, Control ctlField)
        {
            Label lblCaption = new Label { Text = strCaption, AutoSize = true, Anchor = AnchorStyles.Left, Margin = new Padding(0, 6, 6, 0) };
            ctlField.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tblFields.Controls.Add(lblCaption, 0, tblFields.RowCount);
            tblFields.Controls.Add(ctlField, 1, tblFields.RowCount);
            tblFields.RowCount++;
            return lblCaption;
        }

        /// <summary>
        /// Adds a control that spans the group's width (it carries its own caption).
        /// </summary>
        public void AddWide(Control ctlField)
        {
            ctlField.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tblFields.Controls.Add(ctlField, 0, tblFields.RowCount);
            tblFields.SetColumnSpan(ctlField, 2);
            tblFields.RowCount++;
        }

        /// <summary>
        /// Places the groups one below the other in the given order, in a parent that scrolls
        /// when they do not fit.
        /// </summary>
        public static void Stack(ScrollableControl ctlParent, params CollapsibleGroup[] aoGroups)
        {
            ctlParent.AutoScroll = true;
            // Docked controls are laid out from the last one added, so the first group is added
            // last to end up on top.
            for (int i = aoGroups.Length - 1; i >= 0; i--)
            {
                ctlParent.Controls.Add(aoGroups[i]);
            }
        }

        private void ShowTitle()
        {
            cmdTitle.Text = (m_bClosed ? "\u25B8 " : "\u25BE ") + m_strTitle;
        }
    }
}
