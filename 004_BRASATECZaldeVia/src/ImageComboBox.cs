using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A drop-down list whose items show an image from ImageList, chosen by key, before their text.
    /// Items are added with Add; the inner ComboBox gives the items and the selection.
    /// </summary>
    public class ImageComboBox : UserControl
    {
        /// <summary>
        /// An item: its text (also its ToString) and the key of its image.
        /// </summary>
        public sealed class Item
        {
            public Item(string strText, string strImageKey)
            {
                Text = strText;
                ImageKey = strImageKey;
            }

            public string Text { get; private set; }

            public string ImageKey { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        public event EventHandler SelectedIndexChanged;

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
            return ComboBox.Items.Add(new Item(strText, strImageKey));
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
                Item oImageItem = oItem as Item;
                if (ImageList != null && oImageItem != null && ImageList.Images.ContainsKey(oImageItem.ImageKey ?? ""))
                {
                    Image oImage = ImageList.Images[oImageItem.ImageKey];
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
