using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// A message box with up to three buttons of the caller's own texts (an empty text leaves its button
        /// out). Returns the number of the button pressed, 1 for the first; closing the box or pressing Escape
        /// counts as pressing the last button. lDefaultButton (1-based) is the button Enter presses; 0 leaves
        /// the first button focused.
        /// </summary>
        public static int MsgBoxCustom(string strMessage, MessageBoxIcon enumIcon, string strButton1, string strButton2,
            string strButton3 = "", int lDefaultButton = 1, string strTitle = "BRASATEC Web")
        {
            var astrTexts = new[] { strButton1, strButton2, strButton3 };
            var oButtonNumbers = new List<int>();
            for (int i = 0; i < astrTexts.Length; i++)
            {
                if (!String.IsNullOrEmpty(astrTexts[i]))
                {
                    oButtonNumbers.Add(i + 1);
                }
            }

            using (var oForm = new Form())
            {
                oForm.Text = strTitle;
                oForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                oForm.StartPosition = FormStartPosition.CenterScreen;
                oForm.MinimizeBox = false;
                oForm.MaximizeBox = false;
                oForm.ShowInTaskbar = false;
                oForm.AutoSize = true;
                oForm.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                oForm.Padding = new Padding(12);

                var oLayout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
                Icon oIcon = GetMessageBoxIcon(enumIcon);
                if (oIcon != null)
                {
                    oLayout.Controls.Add(new PictureBox { Image = oIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
                }
                oLayout.Controls.Add(new Label { Text = strMessage, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 0);

                var oButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Anchor = AnchorStyles.Right, Margin = new Padding(0, 12, 0, 0) };
                int lResult = oButtonNumbers.Count > 0 ? oButtonNumbers.Last() : 0;
                Button oCancel = null;
                foreach (int lNumber in oButtonNumbers)
                {
                    int lThis = lNumber;
                    var oButton = new Button { Text = astrTexts[lNumber - 1], AutoSize = true, MinimumSize = new Size(88, 0) };
                    oButton.Click += (sender, e) =>
                    {
                        lResult = lThis;
                        oForm.Close();
                    };
                    oButtons.Controls.Add(oButton);
                    if (lNumber == lDefaultButton)
                    {
                        oForm.AcceptButton = oButton;
                        oForm.ActiveControl = oButton;
                    }
                    oCancel = oButton;
                }
                oForm.CancelButton = oCancel;
                oLayout.Controls.Add(oButtons, 1, 1);
                oForm.Controls.Add(oLayout);

                oForm.ShowDialog();
                return lResult;
            }
        }

        private static Icon GetMessageBoxIcon(MessageBoxIcon enumIcon)
        {
            switch (enumIcon)
            {
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
                case MessageBoxIcon.Asterisk: return SystemIcons.Asterisk;
                case MessageBoxIcon.Hand: return SystemIcons.Hand;
            }
            return null;
        }
    }
}
