using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings panel part of the must-have template: it fills an AcbcMustHaveSettings panel,
    /// reads it back and keeps its groups' open or closed state, like the other ACBC question
    /// templates.
    /// </summary>
    public partial class CAcbcMustHaveTemplate : IAcbcQuestionTemplate
    {
        /// <summary>
        /// The help topic of the settings panel (the one of the unacceptable question, which the
        /// must-have question mirrors).
        /// </summary>
        public string HelpId
        {
            get { return HelpIds.HID_WEB_ACBC_DESIGN_4; }
        }

        /// <summary>
        /// Each access builds a new panel, so Populate always starts from empty lists.
        /// </summary>
        UserControl IAcbcQuestionTemplate.SettingsUI
        {
            get { return new AcbcMustHaveSettings(); }
        }

        void IAcbcQuestionTemplate.Populate(UserControl ctlSettingsUI, CAttributeListManager oAttributeListManager)
        {
            AcbcMustHaveSettings ctlSettings = (AcbcMustHaveSettings)ctlSettingsUI;
            ctlSettings.ctlBodyText.FormattedText = BodyText;
            ctlSettings.ctlSidePanel.Text = SidePanel;
            ctlSettings.ctlNoRulesExistLabel.Text = NoRulesExistLabel;
            ctlSettings.ctlRulesExistLabel.Text = RulesExistLabel;
            ctlSettings.ctlLabelSeparator.Text = LabelSeparator;
            ctlSettings.ctlNoneOfTheAbove.Text = NoneOfTheAbove;

            ctlSettings.chkLabelPerAttribute.Checked = LeastMostLabelPerAttributeMode;
            ctlSettings.ctlAtLeastLabel.Text = AtLeastLabelsAllAtts;
            ctlSettings.ctlAtMostLabel.Text = AtMostLabelsAllAtts;
            ctlSettings.cboLabelLocation.SelectedIndex = EAlign.EnumToLrOption(LeastMostLabelLocationAllAtts);

            // One grid row an attribute; an attribute without its own labels yet shows the
            // labels for all attributes.
            List<string> oAttNames = AttributeNames(oAttributeListManager);
            for (int i = 0; i < oAttNames.Count; i++)
            {
                ctlSettings.dgvAttributeLabels.Rows.Add(
                    oAttNames[i],
                    i < AtLeastLabels.Count ? AtLeastLabels[i] : AtLeastLabelsAllAtts,
                    i < AtMostLabels.Count ? AtMostLabels[i] : AtMostLabelsAllAtts,
                    EAlign.GetLrOptions()[EAlign.EnumToLrOption(i < LeastMostLabelLocations.Count ? LeastMostLabelLocations[i] : LeastMostLabelLocationAllAtts)]);
            }
        }

        void IAcbcQuestionTemplate.Save(UserControl ctlSettingsUI)
        {
            AcbcMustHaveSettings ctlSettings = (AcbcMustHaveSettings)ctlSettingsUI;
            BodyText = ctlSettings.ctlBodyText.FormattedText;
            SidePanel = ctlSettings.ctlSidePanel.Text;
            NoRulesExistLabel = ctlSettings.ctlNoRulesExistLabel.Text;
            RulesExistLabel = ctlSettings.ctlRulesExistLabel.Text;
            LabelSeparator = ctlSettings.ctlLabelSeparator.Text;
            NoneOfTheAbove = ctlSettings.ctlNoneOfTheAbove.Text;

            LeastMostLabelPerAttributeMode = ctlSettings.chkLabelPerAttribute.Checked;
            AtLeastLabelsAllAtts = ctlSettings.ctlAtLeastLabel.Text;
            AtMostLabelsAllAtts = ctlSettings.ctlAtMostLabel.Text;
            LeastMostLabelLocationAllAtts = EAlign.LrOptionToEnum(ctlSettings.cboLabelLocation.SelectedIndex);

            ctlSettings.dgvAttributeLabels.EndEdit();
            List<DataGridViewRow> oRows = ctlSettings.dgvAttributeLabels.Rows.Cast<DataGridViewRow>().ToList();
            AtLeastLabels = oRows.Select(r => System.Convert.ToString(r.Cells[1].Value)).ToList();
            AtMostLabels = oRows.Select(r => System.Convert.ToString(r.Cells[2].Value)).ToList();
            LeastMostLabelLocations = oRows.Select(r => EAlign.LrOptionToEnum(System.Array.IndexOf(EAlign.GetLrOptions(), System.Convert.ToString(r.Cells[3].Value)))).ToList();
        }

        void IAcbcQuestionTemplate.LoadControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            // Without form settings the groups keep the state the panel starts with (open).
            if (CGlobalVariables.Singleton.FormSettings != null)
            {
                AcbcMustHaveSettings ctlSettings = (AcbcMustHaveSettings)ctlSettingsUI;
                ctlSettings.groupQuestionBody.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcMustHaveQuestionBodyClosed", false);
                ctlSettings.groupSidePanel.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcMustHaveSidePanelClosed", false);
                ctlSettings.groupAttributeLevelSettings.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcMustHaveAttributeLevelSettingsClosed", false);
                ctlSettings.groupLeastMostLabels.Closed = CGlobalVariables.Singleton.FormSettings.GetSetting("AcbcMustHaveLeastMostLabelsClosed", false);
            }
        }

        void IAcbcQuestionTemplate.SaveControlProperties(UserControl ctlSettingsUI, string strSection, string strControlId)
        {
            AcbcMustHaveSettings ctlSettings = (AcbcMustHaveSettings)ctlSettingsUI;
            CGlobalVariables.Singleton.FormSettings.Load();
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcMustHaveQuestionBodyClosed", ctlSettings.groupQuestionBody.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcMustHaveSidePanelClosed", ctlSettings.groupSidePanel.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcMustHaveAttributeLevelSettingsClosed", ctlSettings.groupAttributeLevelSettings.Closed);
            CGlobalVariables.Singleton.FormSettings.SetSetting("AcbcMustHaveLeastMostLabelsClosed", ctlSettings.groupLeastMostLabels.Closed);
            CGlobalVariables.Singleton.FormSettings.Save();
        }

        /// <summary>
        /// The panel holds only texts, each valid as entered (scripts in them are checked by
        /// StudyVerify), so it is never rejected here.
        /// </summary>
        bool IAcbcQuestionTemplate.Verify(UserControl ctlSettingsUI, ref Control oFailedControl, ref string strReasonFailed)
        {
            return true;
        }

        /// <summary>
        /// The attributes' texts from the attribute list, or "Attribute n" where the list gives none.
        /// </summary>
        private static List<string> AttributeNames(CAttributeListManager oAttributeListManager)
        {
            CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            CPredefinedList oList = oListManager == null ? null : oListManager.GetParentListByName(oAttributeListManager.AttributeListName);
            List<CListItem> oItems = oList == null ? new List<CListItem>() : oList.ToList();
            List<string> oNames = new List<string>();
            for (int i = 0; i < oAttributeListManager.Attributes.Count; i++)
            {
                oNames.Add(i < oItems.Count ? GlobalMethods.StripHtml(oItems[i].Label) : "Attribute " + (i + 1));
            }
            return oNames;
        }
    }
}
