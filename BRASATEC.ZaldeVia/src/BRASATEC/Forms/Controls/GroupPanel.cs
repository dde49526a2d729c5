/*
 * Draws a header band across the panel's top 22 pixels, shaded from StartColor on the left to
 * EndColor on the right, with a dark rule along its bottom row. The panel's Text appears in bold
 * inside the band. Changing either color or the text invalidates the panel so the band is redrawn.
 * The control styles give double-buffered, fully custom painting that repeats on every resize, so
 * the gradient always spans the current width.
 */
#region using

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// A panel headed by its Text on a band shaded from StartColor (left) to EndColor (right). The
    /// children lie below the band (the designer places them from y = 26).
    /// </summary>
    public class GroupPanel : Panel
    {
        #region Members

        private const int HeaderHeight = 22;

        private Color colorStart = SystemColors.Control;
        private Color colorEnd = SystemColors.ControlLightLight;

        #endregion

        public GroupPanel()
        {
            // ResizeRedraw is needed because the gradient depends on the panel width; without it,
            // only newly exposed areas would repaint after a resize.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        #region Properties

        public Color StartColor
        {
            get { return this.colorStart; }
            set
            {
                this.colorStart = value;
                this.Invalidate();
            }
        }

        public Color EndColor
        {
            get { return this.colorEnd; }
            set
            {
                this.colorEnd = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// These attributes make Text visible in the designer's property grid and save it, so the
        /// header caption can be set at design time.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                this.Invalidate();
            }
        }

        #endregion

        #region Overloads

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rcHeader = new Rectangle(0, 0, this.ClientSize.Width, HeaderHeight);
            // Stops painting when the panel has no width, because the gradient brush cannot be
            // built from an empty rectangle.
            if (rcHeader.Width <= 0)
                return;

            using (LinearGradientBrush oBrush = new LinearGradientBrush(rcHeader, this.colorStart, this.colorEnd, LinearGradientMode.Horizontal))
            {
                e.Graphics.FillRectangle(oBrush, rcHeader);
            }
            using (Pen oPen = new Pen(SystemColors.ControlDark))
            {
                // The rule sits at y = 21, the last pixel row of the band.
                e.Graphics.DrawLine(oPen, 0, HeaderHeight - 1, rcHeader.Width, HeaderHeight - 1);
            }

            // Leaves 4 pixels on each side; text too long for the band is cut off with an
            // ellipsis.
            Rectangle rcText = new Rectangle(4, 0, rcHeader.Width - 8, HeaderHeight);
            using (Font oFont = new Font(this.Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, this.Text, oFont, rcText, this.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        #endregion
    }
}
