#region using

using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Lists the study's filters with a check box each; the checked filters restrict the analysis
    /// to the respondents they select (RespFilter holds their names).
using System;
using System.Drawing;
    /// Chooses the respondent filters an analysis uses: the filters of FilterManager are listed
    /// with the ones named in RespFilter checked (LoadControl); Save makes RespFilter the checked
    /// filters. A respondent is included when it passes every checked filter; none checked
    /// includes all respondents.
    /// </summary>
    public class RespondentFilterControl : UserControl
    {
        /// <summary>
        /// One item per filter of FilterManager, named after the filter.
        /// </summary>
        public ListView lvRespFilter;

        public RespondentFilterControl()
        {
            InitializeComponent();
            RespFilter = new List<string>();
        }

        #region Properties

        /// <summary>
        /// Names of the filters that are applied. Save writes the checked items into it.
        /// </summary>
        public List<string> RespFilter { get; set; }

        /// <summary>
        /// The filters offered.
        /// </summary>
        public CFilterManager FilterManager { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the list from FilterManager and checks the filters named in RespFilter.
        /// </summary>
        public void LoadControl()
        {
            if (RespFilter == null)
                RespFilter = new List<string>();

            lvRespFilter.BeginUpdate();
            lvRespFilter.Items.Clear();
            if (FilterManager != null && FilterManager.Filters != null)
            {
                foreach (CFilter oFilter in FilterManager.Filters)
                {
                    ListViewItem oItem = new ListViewItem(new[] { oFilter.Name, oFilter.Logic, oFilter.Comment });
                    oItem.Name = oFilter.Name;
                    oItem.Checked = RespFilter.Contains(oFilter.Name);
                    lvRespFilter.Items.Add(oItem);
                }
            }
            lvRespFilter.EndUpdate();
        }

        /// <summary>
        /// Writes the names of the checked filters into RespFilter, in list order.
        /// </summary>
        public void Save()
        {
            if (RespFilter == null)
                RespFilter = new List<string>();
            RespFilter.Clear();
            RespFilter.AddRange(lvRespFilter.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Name));
        }

        private void InitializeComponent()
        {
            this.lvRespFilter = new ListView();
            this.SuspendLayout();

            this.lvRespFilter.CheckBoxes = true;
            this.lvRespFilter.View = View.Details;
            this.lvRespFilter.FullRowSelect = true;
            this.lvRespFilter.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvRespFilter.Dock = DockStyle.Fill;
            this.lvRespFilter.Columns.Add("Filter", 150);
            this.lvRespFilter.Columns.Add("Logic", 220);
            this.lvRespFilter.Columns.Add("Comment", 150);

            this.Controls.Add(this.lvRespFilter);
            this.Size = new System.Drawing.Size(520, 300);
            this.ResumeLayout(false);
        }

        #endregion
        /// The filters, with check boxes.
        public FiltersListView lvRespFilter;
        private readonly Label lblInstructions;
        private readonly Label lblDescription;
            lblInstructions = new Label
                Dock = DockStyle.Top,
                Height = 36,
                Text = "Check the filters respondents must pass to be included.  With no filter checked, all respondents are included."
            };
            lvRespFilter = new FiltersListView { Dock = DockStyle.Fill, FullRowSelect = true, Name = "lvRespFilter" };
            lblDescription = new Label { Dock = DockStyle.Bottom, Height = 48, AutoSize = false };
            Controls.Add(lvRespFilter);
            Controls.Add(lblInstructions);
            Controls.Add(lblDescription);
            Size = new Size(514, 480);
            lvRespFilter.ItemChecked += (sender, e) => ShowDescription();
        /// The names of the chosen filters.
            lvRespFilter.LoadFilters(FilterManager == null ? new List<CFilter>() : FilterManager.Filters);
            lvRespFilter.CheckFilters(RespFilter);
            ShowDescription();
            RespFilter = lvRespFilter.CheckedFilters();
        public void LoadControlProperties(string strSection, string strControlId)
            lvRespFilter.LoadControlProperties(strSection, strControlId);
        public void SaveControlProperties(string strSection, string strControlId)
            lvRespFilter.SaveControlProperties(strSection, strControlId);
        private void ShowDescription()
            List<string> oChecked = lvRespFilter.CheckedFilters();
            lblDescription.Text = oChecked.Count == 0 || FilterManager == null
                ? "All respondents are included."
                : "Included respondents: " + FilterManager.FilterLogicToUserFriendly(oChecked);
    }
}
