/*
 * A WinForms list view shows filters as checkable rows with name, logic and comment columns, and
 * can prefix each name with its 1-based position. LoadFilters builds the rows, while CheckFilters,
 * CheckedFilters and ColorFilters later find rows by name, stripping the number prefix with a
 * regex when Numbered is set. Because of this, Numbered should keep the same value between loading
 * and those calls. Column widths are read from and written to the global form settings under keys
 * built from a section, a control id and a per-column suffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BRASATEC;
using BRASATEC.ZaldeVia;


namespace BRASATEC.ZaldeVia
{
    public class FiltersListView : ListView
    {
        const string m_strNameWidthKey = "NameColumnWidth";
        const string m_strLogicWidthKey = "LogicColumnWidth";
        const string m_strCommentWidthKey = "CommentColumnWidth";

        private IContainer components;

        public bool Numbered { get; set; }

        /// <summary>
        /// Matches digits, a dot and whitespace, then captures word characters: "3. Speed" gives
        /// "Speed". A name with a space keeps only its first word ("3. Max speed" gives "Max").
        /// Text that does not match yields an empty string.
        /// </summary>
        private Regex NumberedName = new Regex(@"\d*\.\s+(\w*)", RegexOptions.Compiled);

        public FiltersListView()
            : base()
        {
            InitializeComponent();
            View = View.Details;
            CheckBoxes = true;

            Columns.Add("Name");
            Columns.Add("Logic");
            Columns.Add("Comment");
        }

        /// <summary>
        /// Rebuilds every row between BeginUpdate and EndUpdate, so the control redraws once. The
        /// counter starts at 1, so the third filter shows as "3. Name" when Numbered is set.
        /// </summary>
        internal void LoadFilters(List<CFilter> oFilters)
        {
            BeginUpdate();
            Items.Clear();
            int i = 1;
            foreach (CFilter oFilter in oFilters)
            {
                string strText = "";
                if (Numbered)
                {
                    strText += i + ". ";
                }
                strText +=  oFilter.Name;
                ListViewItem oItem = new ListViewItem(strText);
                oItem.SubItems.Add(oFilter.Logic);
                oItem.SubItems.Add(oFilter.Comment);
                Items.Add(oItem);
                i++;
            }
            EndUpdate();
        }

        /// <summary>
        /// Sets every row, so rows whose name is not in the list are unchecked. Contains compares
        /// exact, case-sensitive strings.
        /// </summary>
        internal void CheckFilters(List<string> oCheckedFilterNames)
        {
            foreach (ListViewItem oItem in Items)
            {
                string strFilterName = oItem.Text;
                if (Numbered)
                {
                    strFilterName = NumberedName.Match(strFilterName).Groups[1].Value;
                }

                if (oCheckedFilterNames.Contains(strFilterName))
                {
                    oItem.Checked = true;
                }
                else
                {
                    oItem.Checked = false;
                }
            }
        }

        /// <summary>
        /// Returns the checked names in display order, without the number prefix when Numbered is
        /// set, so they can be passed back to CheckFilters.
        /// </summary>
        internal List<string> CheckedFilters()
        {
            List<string> oCheckedFilters = new List<string>();
            foreach (ListViewItem oItem in Items)
            {
                if (oItem.Checked)
                {
                    string strFilterName = oItem.Text;
                    if (Numbered)
                    {
                        strFilterName = NumberedName.Match(oItem.Text).Groups[1].Value;
                    }
                    oCheckedFilters.Add(strFilterName);
                }
            }
            return oCheckedFilters;
        }

        internal void ColorFilters(List<string> oColoredFilterNames, System.Drawing.Color oColor)
        {
            // Takes the default text color from a fresh item, so rows not in the list are reset
            // after an earlier coloring.
            System.Drawing.Color oStandardColor = (new ListViewItem()).ForeColor;
            foreach (ListViewItem oItem in Items)
            {
                string strFilterName = oItem.Text;
                if (Numbered)
                {
                    strFilterName = NumberedName.Match(strFilterName).Groups[1].Value;
                }
                if (oColoredFilterNames.Contains(strFilterName))
                {
                    oItem.ForeColor = oColor;
                }
                else
                {
                    oItem.ForeColor = oStandardColor;
                }
            }
        }

        /// <summary>
        /// Keys look like "Main.Filters_NameColumnWidth" for section "Main" and id "Filters". The
        /// defaults are 96, 226 and 226 when nothing is stored. This relies on the three columns
        /// added in the constructor.
        /// </summary>
        public void LoadControlProperties(string strSection, string strControlId)
        {
            if (CGlobalVariables.Singleton.FormSettings != null)
            {
                int intNameWidth = CGlobalVariables.Singleton.FormSettings.GetSetting(strSection + "." + strControlId + "_" + m_strNameWidthKey, 96);
                int intLogicWidth = CGlobalVariables.Singleton.FormSettings.GetSetting(strSection + "." + strControlId + "_" + m_strLogicWidthKey, 226);
                int intCommentWidth = CGlobalVariables.Singleton.FormSettings.GetSetting(strSection + "." + strControlId + "_" + m_strCommentWidthKey, 226);
                Columns[0].Width = intNameWidth;
                Columns[1].Width = intLogicWidth;
                Columns[2].Width = intCommentWidth;
            }
        }

        /// <summary>
        /// Calls Load before the three SetSetting calls and Save after them, using the same keys
        /// that LoadControlProperties reads.
        /// </summary>
        public void SaveControlProperties(string strSection, string strControlId)
        {
            CGlobalVariables.Singleton.FormSettings.Load();
            CGlobalVariables.Singleton.FormSettings.SetSetting<int>(strSection + "." + strControlId + "_" + m_strNameWidthKey, Columns[0].Width);
            CGlobalVariables.Singleton.FormSettings.SetSetting<int>(strSection + "." + strControlId + "_" + m_strLogicWidthKey, Columns[1].Width);
            CGlobalVariables.Singleton.FormSettings.SetSetting<int>(strSection + "." + strControlId + "_" + m_strCommentWidthKey, Columns[2].Width);
            CGlobalVariables.Singleton.FormSettings.Save();
        }

        /// <summary>
        /// Disposes the container created in InitializeComponent before the base list view.
        /// </summary>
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
