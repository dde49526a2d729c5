using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A drop-down list whose items show an image from ImageList, chosen by key, before their text.
    /// Items are added with Add; the inner ComboBox holds them as their texts (strings) and gives
    /// the selection.
    /// </summary>
    public class ImageComboBox : UserControl
    {
        public event EventHandler SelectedIndexChanged;

        private readonly Dictionary<string, string> m_dictImageKeys = new Dictionary<string, string>();

        public ImageComboBox()
        {
            ComboBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                DrawMode = DrawMode.OwnerDrawFixed
            };
            ComboBox.DrawItem += ComboBox_DrawItem;
            ComboBox.SelectedIndexChanged += (sender, e) => SelectedIndexChanged?.Invoke(this, e);
            Controls.Add(ComboBox);
            Height = ComboBox.Height;
        }

        public ComboBox ComboBox { get; private set; }

        public ImageList ImageList { get; set; }

        /// <summary>
        /// Adds an item and returns its index (in a sorted list, where it was put).
        /// </summary>
        public int Add(string strText, string strImageKey)
        {
            m_dictImageKeys[strText] = strImageKey;
            return ComboBox.Items.Add(strText);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            ComboBox.Enabled = Enabled;
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object oItem = ComboBox.Items[e.Index];
                int iTextLeft = e.Bounds.Left + 2;
                string strImageKey;
                if (ImageList != null && m_dictImageKeys.TryGetValue(oItem.ToString(), out strImageKey) && ImageList.Images.ContainsKey(strImageKey ?? ""))
                {
                    Image oImage = ImageList.Images[strImageKey];
                    int iTop = e.Bounds.Top + (e.Bounds.Height - oImage.Height) / 2;
                    e.Graphics.DrawImage(oImage, e.Bounds.Left + 2, iTop, oImage.Width, oImage.Height);
                    iTextLeft += oImage.Width + 4;
                }
                var oTextBounds = new Rectangle(iTextLeft, e.Bounds.Top, e.Bounds.Right - iTextLeft, e.Bounds.Height);
                TextRenderer.DrawText(e.Graphics, oItem.ToString(), e.Font, oTextBounds, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
            e.DrawFocusRectangle();
        }
    }
}
