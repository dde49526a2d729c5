/*
 * Makes a one-line rich text box that always begins with a fixed prefix, drawn in its own colour,
 * which the user cannot edit or move the caret into. The Text property hides the base one and
 * reads and writes only what follows the prefix. The key handlers work out what the text would
 * become and block any key whose result would no longer start with the prefix. OnTextChanged
 * recolours the prefix and the rest after every change, and OnSelectionChanged pushes a caret
 * placed inside the prefix to the prefix's end. m_bIgnoreEvents is set while these handlers run,
 * so their own selection moves are not corrected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BRASATEC.ZaldeVia;

namespace BRASATEC.Forms.Controls
{
    public class FixedPrefixTextBox : RichTextBox
    {
        /// <summary>
        /// True while a handler here is moving the selection itself, so OnSelectionChanged lets
        /// those changes pass unchanged.
        /// </summary>
        private bool m_bIgnoreEvents = false;

        public string Prefix
        {
            get;
            set;
        }

        public Color PrefixColor
        {
            get;
            set;
        }

        public new string Text
        {
            get
            {
                // Drops as many leading characters as the prefix has, so base text "Prefix_abc"
                // reads as "abc"; Prefix must not be null.
                return base.Text.Substring(this.Prefix.Length);
            }
            set
            {
                base.Text = this.Prefix + value;
                // Calls OnTextChanged so the colouring runs for the new text.
                this.OnTextChanged(System.EventArgs.Empty);
            }
        }

        public FixedPrefixTextBox()
        {
            this.Prefix = "Prefix_";
            this.PrefixColor = SystemColors.GrayText;
            this.Size = new Size(200, 20);
            this.Multiline = false;
            base.Text = this.Prefix;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            string text = base.Text;
            int position = this.SelectionStart;

            this.m_bIgnoreEvents = true;

            if (!char.IsControl(e.KeyChar))
            {
                // A printable key is inserted at the caret in a copy of the text, and control
                // characters leave the copy unchanged. With prefix "Prefix_" and the caret at 3,
                // typing x gives "Prexfix_", which no longer starts with the prefix, so the key is
                // blocked.
                text = text.Insert(position, e.KeyChar.ToString());
            }

            if (!text.StartsWith(this.Prefix))
            {
                e.Handled = true;
            }

            this.m_bIgnoreEvents = false;

            base.OnKeyPress(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            string text = base.Text;
            int position = this.SelectionStart;

            this.m_bIgnoreEvents = true;

            // Delete and Backspace are applied to a copy, removing the selection or else one
            // character after or before the caret. With prefix "Prefix_", a Backspace at position
            // 7 would remove the underscore, so the key press is suppressed.
            if ((e.KeyCode == Keys.Delete) && position < text.Length)
            {
                if (this.SelectionLength > 0)
                {
                    text = text.Remove(position, this.SelectionLength);
                }
                else
                {
                    text = text.Remove(position, 1);
                }
            }
            else if ((e.KeyCode == Keys.Back) && position > 0)
            {
                if (this.SelectionLength > 0)
                {
                    text = text.Remove(position, this.SelectionLength);
                }
                else
                {
                    text = text.Remove(position - 1, 1);
                }
            }

            if (!text.StartsWith(this.Prefix))
            {
                e.SuppressKeyPress = true;
            }

            // Ctrl+V pastes only the plain text format of the clipboard and marks the key as
            // handled.
            if (e.Control && (e.KeyCode == Keys.V))
            {
                this.Paste(DataFormats.GetFormat(DataFormats.Text));
                e.Handled = true;
            }

            this.m_bIgnoreEvents = false;

            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            this.m_bIgnoreEvents = true;

            // Stop redrawing
            NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, (System.IntPtr)0, (IntPtr)0);
            
            // Store starting position for later since everything I set will obviously change it
            int iPosition = this.SelectionStart;
            int iSelectionLength = this.SelectionLength;
            
            // The first prefix-length characters get PrefixColor. The rest, whose length is that
            // of Text without the prefix, gets ForeColor.
            this.SelectionStart = 0;
            this.SelectionLength = this.Prefix.Length;
            this.SelectionColor = this.PrefixColor;
            this.SelectionStart = this.Prefix.Length;
            this.SelectionLength = this.Text.Length;
            this.SelectionColor = this.ForeColor;
            
            // Replace where we started
            this.SelectionStart = iPosition;
            this.SelectionLength = iSelectionLength;

            // Resume drawing
            NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, (System.IntPtr)1, (IntPtr)0);

            // Redraw is switched back on and the box is invalidated, so the recoloured text is
            // painted in one pass.
            this.Invalidate(true);

            this.m_bIgnoreEvents = false;

            base.OnTextChanged(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (this.m_bIgnoreEvents)
            {
                base.OnSelectionChanged(e);
                return;
            }

            // A caret or selection start inside the prefix is moved to the prefix's end. Otherwise
            // the change reaches the base and its handlers.
            if (this.SelectionStart < this.Prefix.Length)
            {
                this.SelectionStart = this.Prefix.Length;
            }
            else
            {
                base.OnSelectionChanged(e);
            }
        }
    }
}
