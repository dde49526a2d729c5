/*
 * Lets the user move data variables between an offered list and the settings' Banners list,
 * editing that list in place. Initialize stores the settings and the data info, then FillLists
 * rebuilds both list boxes from them. The add and remove buttons, and double-clicks on either
 * list, change Banners directly and then rebuild. The one-argument Initialize reuses the data info
 * from an earlier two-argument call, so that call must come first for any variables to be offered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The banners page of CBC counts: the data variables the counts are broken out by. The left
    /// list offers the study's segment variables (from the data info the manager hands over), the
    /// right list is the settings' Banners, kept in the order added.
    /// </summary>
    public class CBCCountsAdvanced : UserControl
    {
        private Label lblAvailable;
        private ListBox lstAvailable;
        private Label lblBanners;
        private ListBox lstBanners;
        private Button cmdAdd;
        private Button cmdRemove;

        private CCbcCountsReportSettings m_oSettings;
        /// <summary>
        /// Keyed by variable name; FillLists offers only some of these entries.
        /// </summary>
        private Dictionary<string, CDataInfo> m_oDataInfo;

        public CBCCountsAdvanced()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the settings' banners again, keeping the variables offered before.
        /// </summary>
        public void Initialize(CCbcCountsReportSettings oSettings)
        {
            Initialize(oSettings, m_oDataInfo);
        }

        public void Initialize(CCbcCountsReportSettings oSettings, Dictionary<string, CDataInfo> oDataInfo)
        {
            m_oSettings = oSettings;
            m_oDataInfo = oDataInfo;
            FillLists();
        }

        private void FillLists()
        {
            // Redrawing is held off until EndUpdate, so the two lists are not repainted item by
            // item.
            lstAvailable.BeginUpdate();
            lstBanners.BeginUpdate();
            lstAvailable.Items.Clear();
            lstBanners.Items.Clear();
            // Without settings, both lists stay empty.
            if (m_oSettings != null)
            {
                foreach (string strBanner in m_oSettings.Banners)
                    lstBanners.Items.Add(strBanner);
                // When Owner is not a CSegmentVariable, the null-conditional gives null and null
                // == false is false, so such entries and weight variables are skipped. Names
                // already in Banners are also skipped, so a name never shows in both lists.
                if (m_oDataInfo != null)
                    foreach (string strName in m_oDataInfo.Where(d => (d.Value.Owner as CSegmentVariable)?.IsWeight == false).Select(d => d.Key).Where(k => !m_oSettings.Banners.Contains(k)))
                        lstAvailable.Items.Add(strName);
            }
            lstAvailable.EndUpdate();
            lstBanners.EndUpdate();
        }

        /// <summary>
        /// Also runs on a double-click in the offered list; with nothing selected it only rebuilds
        /// the lists.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            if (m_oSettings == null)
                return;
            // The selection is copied before the loop; each name goes to the end of Banners, and
            // none can already be there, since the offered list excludes banners.
            foreach (string strName in lstAvailable.SelectedItems.Cast<string>().ToList())
                m_oSettings.Banners.Add(strName);
            FillLists();
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            if (m_oSettings == null)
                return;
            foreach (string strName in lstBanners.SelectedItems.Cast<string>().ToList())
                m_oSettings.Banners.Remove(strName);
            FillLists();
        }

        private void InitializeComponent()
        {
            this.lblAvailable = new Label();
            this.lstAvailable = new ListBox();
            this.lblBanners = new Label();
            this.lstBanners = new ListBox();
            this.cmdAdd = new Button();
            this.cmdRemove = new Button();
            this.SuspendLayout();

            this.lblAvailable.AutoSize = true;
            this.lblAvailable.Location = new Point(8, 8);
            this.lblAvailable.Text = "&Variables:";
            this.lstAvailable.Location = new Point(8, 26);
            this.lstAvailable.Size = new Size(180, 250);
            this.lstAvailable.SelectionMode = SelectionMode.MultiExtended;
            this.lstAvailable.DoubleClick += new EventHandler(this.cmdAdd_Click);

            this.cmdAdd.Location = new Point(196, 100);
            this.cmdAdd.Size = new Size(75, 23);
            this.cmdAdd.Text = "&Add >";
            this.cmdAdd.Click += new EventHandler(this.cmdAdd_Click);
            this.cmdRemove.Location = new Point(196, 130);
            this.cmdRemove.Size = new Size(75, 23);
            this.cmdRemove.Text = "< &Remove";
            this.cmdRemove.Click += new EventHandler(this.cmdRemove_Click);

            this.lblBanners.AutoSize = true;
            this.lblBanners.Location = new Point(280, 8);
            this.lblBanners.Text = "&Banners:";
            this.lstBanners.Location = new Point(280, 26);
            this.lstBanners.Size = new Size(180, 250);
            this.lstBanners.SelectionMode = SelectionMode.MultiExtended;
            this.lstBanners.DoubleClick += new EventHandler(this.cmdRemove_Click);

            this.Controls.Add(this.lblAvailable);
            this.Controls.Add(this.lstAvailable);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.cmdRemove);
            this.Controls.Add(this.lblBanners);
            this.Controls.Add(this.lstBanners);
            this.Size = new Size(470, 290);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
