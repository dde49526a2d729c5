using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A form that remembers its size, position and window state in the form settings, under a
    /// section named after the form (MemoryFormName). The properties are read when the form loads and
    /// written when it closes; subclasses add their controls' properties by overriding
    /// LoadWinProperties/SaveWinProperties and calling the base.
    /// </summary>
    public class BRASATECMemoryForm : Form
    {
        private const string LeftKey = "Left";
        private const string TopKey = "Top";
        private const string WidthKey = "Width";
        private const string HeightKey = "Height";
        private const string StateKey = "WindowState";

        /// <summary>
        /// The settings section of this form.
        /// </summary>
        protected virtual string MemoryFormName()
        {
            return GetType().Name;
        }

        protected override void OnLoad(EventArgs e)
        {
            LoadWinProperties();
            base.OnLoad(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel)
            {
                SaveWinProperties();
            }
        }

        /// <summary>
        /// Restores the stored bounds when they are on a screen; a form without stored bounds keeps
        /// the size and position its designer gave it. A resizable form gets its stored size.
        /// </summary>
        protected virtual void LoadWinProperties()
        {
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            if (oSettings == null)
            {
                return;
            }

            string strSection = MemoryFormName() + ".";
            int iWidth = oSettings.GetSetting(strSection + WidthKey, -1);
            int iHeight = oSettings.GetSetting(strSection + HeightKey, -1);
            int iLeft = oSettings.GetSetting(strSection + LeftKey, int.MinValue);
            int iTop = oSettings.GetSetting(strSection + TopKey, int.MinValue);

            bool bSizable = FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow;
            if (bSizable && iWidth > 0 && iHeight > 0)
            {
                Size = new Size(Math.Max(iWidth, MinimumSize.Width), Math.Max(iHeight, MinimumSize.Height));
            }

            if (iLeft != int.MinValue && iTop != int.MinValue)
            {
                var oBounds = new Rectangle(new Point(iLeft, iTop), Size);
                foreach (Screen oScreen in Screen.AllScreens)
                {
                    if (oScreen.WorkingArea.IntersectsWith(oBounds))
                    {
                        StartPosition = FormStartPosition.Manual;
                        Location = oBounds.Location;
                        break;
                    }
                }
            }

            if (bSizable && oSettings.GetSetting(strSection + StateKey, (int)FormWindowState.Normal) == (int)FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Stores the normal (not maximized or minimized) bounds and whether the form was maximized.
        /// </summary>
        protected virtual void SaveWinProperties()
        {
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            if (oSettings == null)
            {
                return;
            }

            Rectangle oBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            string strSection = MemoryFormName() + ".";

            oSettings.Load();
            oSettings.SetSetting<int>(strSection + LeftKey, oBounds.Left);
            oSettings.SetSetting<int>(strSection + TopKey, oBounds.Top);
            oSettings.SetSetting<int>(strSection + WidthKey, oBounds.Width);
            oSettings.SetSetting<int>(strSection + HeightKey, oBounds.Height);
            oSettings.SetSetting<int>(strSection + StateKey, WindowState == FormWindowState.Maximized ? (int)FormWindowState.Maximized : (int)FormWindowState.Normal);
            oSettings.Save();
        }
    }
}
