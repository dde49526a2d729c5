using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A caption, a text box with an HTML color (e.g. "#FFCC00", a color name, or empty for the
    /// default) and a button that shows the color and picks one from the color dialog.
    /// </summary>
    public class ColorPicker : UserControl
    {
        private readonly Label lblCaption;
        private readonly TextBox txtColor;
        private readonly Button cmdPick;

        public event EventHandler ColorChanged;

        public ColorPicker()
        {
            lblCaption = new Label { AutoSize = true, Location = new Point(0, 0) };
            txtColor = new TextBox { Location = new Point(0, 16), Width = 56 };
            cmdPick = new Button { Location = new Point(60, 15), Size = new Size(24, 22), FlatStyle = FlatStyle.Flat };

            Controls.AddRange(new Control[] { lblCaption, txtColor, cmdPick });
            Size = new Size(88, 40);

            txtColor.TextChanged += (sender, e) =>
            {
                ShowSwatch();
                ColorChanged?.Invoke(this, EventArgs.Empty);
            };
            cmdPick.Click += cmdPick_Click;
            ShowSwatch();
        }

        [DefaultValue("")]
        public string Caption
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        /// <summary>
        /// The color as HTML; empty means the default color.
        /// </summary>
        [DefaultValue("")]
        public string Color
        {
            get { return txtColor.Text.Trim(); }
            set { txtColor.Text = value ?? ""; }
        }

        /// <summary>
        /// A picker wide enough for its caption beside the box (the designers' one row, 29 high) shows it there
        /// in one row; a narrower one shows it above the box. The button follows the box as it is (scaled or not).
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            bool bBeside = lblCaption.Text != "" && lblCaption.PreferredWidth + txtColor.Width + cmdPick.Width + 8 <= Width;
            int iLeft = bBeside ? lblCaption.PreferredWidth + 4 : 0;
            int iTop = bBeside ? 1 : 16;
            lblCaption.Location = new Point(0, bBeside ? 4 : 0);
            txtColor.Location = new Point(iLeft, iTop);
            cmdPick.Location = new Point(txtColor.Right + 4, iTop - 1);
            base.OnLayout(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            lblCaption.Enabled = txtColor.Enabled = cmdPick.Enabled = Enabled;
        }

        private void cmdPick_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlgColor = new ColorDialog { FullOpen = true })
            {
                System.Drawing.Color oColor;
                if (TryParse(Color, out oColor))
                {
                    dlgColor.Color = oColor;
                }
                if (dlgColor.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    Color = string.Format("#{0:X2}{1:X2}{2:X2}", dlgColor.Color.R, dlgColor.Color.G, dlgColor.Color.B);
                }
            }
        }

        private void ShowSwatch()
        {
            System.Drawing.Color oColor;
            cmdPick.BackColor = TryParse(Color, out oColor) ? oColor : SystemColors.Control;
        }

        private static bool TryParse(string strColor, out System.Drawing.Color oColor)
        {
            oColor = System.Drawing.Color.Empty;
            if (string.IsNullOrEmpty(strColor))
            {
                return false;
            }
            try
            {
                oColor = ColorTranslator.FromHtml(strColor);
                return !oColor.IsEmpty;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
