using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The common ground of the analysis settings pages: a column of labelled fields, each bound
    /// to one value of the settings object by a getter and a setter. LoadValues shows the values,
    /// SaveValues writes the fields back. With WriteThrough on, a field writes its value as soon as
    /// it is left or changed (the pages whose manager has no Save of its own); otherwise only
    /// SaveValues writes. A number that does not parse is not taken: the field shows the value
    /// again. Range checks are the settings' own (or VerifyValues for the buffered pages).
    /// </summary>
    public class SettingsPageView : UserControl
    {
        private sealed class Field
        {
            public string Label;
            public Control Control;
            public Action Load;
            public Func<bool> Save;
            public Func<string> Check;
        }

        private readonly List<Field> m_aoFields = new List<Field>();
        private int m_lTop = 10;
        private bool m_bLoading;

        public SettingsPageView()
        {
            AutoScroll = true;
            WriteThrough = true;
        }

        protected bool WriteThrough { get; set; }

        protected bool Loading { get { return m_bLoading; } }

        /// <summary>
        /// Adds a bold caption that starts a new group of fields.
        /// </summary>
        protected Label AddCaption(string strText)
        {
            var lbl = new Label { AutoSize = true, Location = new Point(8, m_lTop + 4), Text = strText, Font = new Font(Font, FontStyle.Bold) };
            Controls.Add(lbl);
            m_lTop += 28;
            return lbl;
        }

        protected TextBox AddIntegerField(string strLabel, Func<int> fnGet, Action<int> fnSet, int lMin, int lMax)
        {
            return AddTextField(strLabel,
                () => fnGet().ToString(CultureInfo.CurrentCulture),
                s => { int l; if (!int.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out l)) return false; fnSet(l); return true; },
                s => { int l; return int.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out l) && l >= lMin && l <= lMax ? null
                       : string.Format("{0} must be a whole number from {1} to {2}.", strLabel.Replace("&", "").TrimEnd(':'), lMin, lMax); });
        }

        protected TextBox AddDoubleField(string strLabel, Func<double> fnGet, Action<double> fnSet, double dMin, double dMax)
        {
            return AddTextField(strLabel,
                () => fnGet().ToString(CultureInfo.CurrentCulture),
                s => { double d; if (!double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) return false; fnSet(d); return true; },
                s => { double d; return double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d) && d >= dMin && d <= dMax ? null
                       : string.Format("{0} must be a number from {1} to {2}.", strLabel.Replace("&", "").TrimEnd(':'), dMin, dMax); });
        }

        private TextBox AddTextField(string strLabel, Func<string> fnText, Func<string, bool> fnParse, Func<string, string> fnCheck)
        {
            var lbl = new Label { AutoSize = true, Location = new Point(8, m_lTop + 3), Text = strLabel };
            Controls.Add(lbl);
            var txt = new TextBox { Location = new Point(Math.Max(240, lbl.Right + 6), m_lTop), Size = new Size(100, 20) };
            Controls.Add(txt);
            var oField = new Field { Label = strLabel, Control = txt };
            oField.Load = () => txt.Text = fnText();
            oField.Save = () => fnParse(txt.Text);
            oField.Check = () => fnCheck(txt.Text);
            txt.Validating += (s, e) =>
            {
                if (!WriteThrough || m_bLoading)
                    return;
                if (!oField.Save())
                    oField.Load();
            };
            m_aoFields.Add(oField);
            m_lTop += 28;
            return txt;
        }

        protected CheckBox AddCheckField(string strText, Func<bool> fnGet, Action<bool> fnSet)
        {
            var chk = new CheckBox { AutoSize = true, Location = new Point(8, m_lTop), Text = strText };
            Controls.Add(chk);
            var oField = new Field { Label = strText, Control = chk };
            oField.Load = () => chk.Checked = fnGet();
            oField.Save = () => { fnSet(chk.Checked); return true; };
            chk.CheckedChanged += (s, e) => { if (WriteThrough && !m_bLoading) oField.Save(); };
            m_aoFields.Add(oField);
            m_lTop += 26;
            return chk;
        }

        protected ComboBox AddChoiceField<T>(string strLabel, T[] aValues, string[] astrTexts, Func<T> fnGet, Action<T> fnSet)
        {
            var lbl = new Label { AutoSize = true, Location = new Point(8, m_lTop + 3), Text = strLabel };
            Controls.Add(lbl);
            var cbo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(Math.Max(240, lbl.Right + 6), m_lTop) };
            cbo.Items.AddRange(astrTexts);
            // The box is as wide as its longest option beside the arrow and Mono's focused frame (160 px at the least).
            cbo.Size = new Size(Math.Max(160, astrTexts.Max(strText => TextRenderer.MeasureText(strText, cbo.Font, Size.Empty, TextFormatFlags.NoPadding).Width) + 24), 21);
            cbo.EnabledChanged += (s, e) => lbl.Enabled = cbo.Enabled;
            Controls.Add(cbo);
            var oField = new Field { Label = strLabel, Control = cbo };
            oField.Load = () => cbo.SelectedIndex = Math.Max(0, Array.IndexOf(aValues, fnGet()));
            oField.Save = () => { if (cbo.SelectedIndex >= 0) fnSet(aValues[cbo.SelectedIndex]); return true; };
            cbo.SelectedIndexChanged += (s, e) => { if (WriteThrough && !m_bLoading) oField.Save(); };
            m_aoFields.Add(oField);
            m_lTop += 28;
            return cbo;
        }

        /// <summary>
        /// Moves the next field down (to make room for a control a page places itself).
        /// </summary>
        protected int NextTop
        {
            get { return m_lTop; }
            set { m_lTop = value; }
        }

        protected void LoadValues()
        {
            m_bLoading = true;
            try
            {
                foreach (Field oField in m_aoFields)
                    oField.Load();
            }
            finally
            {
                m_bLoading = false;
            }
        }

        protected void SaveValues()
        {
            foreach (Field oField in m_aoFields)
                if (oField.Control.Enabled)
                    oField.Save();
        }

        /// <summary>
        /// Checks the enabled number fields against their ranges; the first fault is put in
        /// strMsg.
        /// </summary>
        protected bool VerifyValues(ref string strMsg)
        {
            foreach (Field oField in m_aoFields)
            {
                if (oField.Check == null || !oField.Control.Enabled)
                    continue;
                string strFault = oField.Check();
                if (strFault != null)
                {
                    strMsg = strFault;
                    return false;
                }
            }
            return true;
        }
    }
}
