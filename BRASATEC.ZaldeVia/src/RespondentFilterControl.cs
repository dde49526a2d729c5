using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Chooses the respondent filters an analysis uses: the filters of FilterManager are listed
    /// with the ones named in RespFilter checked (LoadControl); Save makes RespFilter the checked
    /// filters. A respondent is included when it passes every checked filter; none checked
    /// includes all respondents.
    /// </summary>
    public class RespondentFilterControl : UserControl
    {
        /// <summary>
        /// The filters, with check boxes.
        /// </summary>
        public FiltersListView lvRespFilter;

        private readonly Label lblInstructions;
        private readonly Label lblDescription;

        public RespondentFilterControl()
        {
            lblInstructions = new Label
            {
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
        }

        public CFilterManager FilterManager { get; set; }

        /// <summary>
        /// The names of the chosen filters.
        /// </summary>
        public List<string> RespFilter { get; set; }

        public void LoadControl()
        {
            if (RespFilter == null)
            {
                RespFilter = new List<string>();
            }
            lvRespFilter.LoadFilters(FilterManager == null ? new List<CFilter>() : FilterManager.Filters);
            lvRespFilter.CheckFilters(RespFilter);
            ShowDescription();
        }

        public void Save()
        {
            RespFilter = lvRespFilter.CheckedFilters();
        }

        public void LoadControlProperties(string strSection, string strControlId)
        {
            lvRespFilter.LoadControlProperties(strSection, strControlId);
        }

        public void SaveControlProperties(string strSection, string strControlId)
        {
            lvRespFilter.SaveControlProperties(strSection, strControlId);
        }

        private void ShowDescription()
        {
            List<string> oChecked = lvRespFilter.CheckedFilters();
            lblDescription.Text = oChecked.Count == 0 || FilterManager == null
                ? "All respondents are included."
                : "Included respondents: " + FilterManager.FilterLogicToUserFriendly(oChecked);
        }
    }
}
