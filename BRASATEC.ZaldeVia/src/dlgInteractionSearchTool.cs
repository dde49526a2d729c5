/*
 * Hosts an interaction search run on the UI thread and shows its progress, its results and a text
 * report. A subclass supplies RunSearch, and this form receives callbacks from the search through
 * IInteractionSearchProgress. AddReport adds one list row per model and appends that model's
 * report, and AddChart appends the joint-effect table of a pair. The report builds up in a
 * StringBuilder and is copied to the text box only when the search ends. The callbacks pump window
 * messages through Application.DoEvents, so the form stays responsive and Stop sets a flag that
 * CheckForCancel passes back to the search.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The interaction search dialog shared by CBC and ACBC: the significance level, Search and
    /// Stop, one row per model tried (main effects, then each attribute pair against it) and the
    /// text report with every logit report and the joint utilities of each significant pair.
    /// The exercise-specific dialogs supply the search itself.
    /// </summary>
    public abstract class dlgInteractionSearchTool : Form, IInteractionSearchProgress
    {
        private readonly NumericUpDown nudConfidence;
        private readonly Button cmdSearch;
        private readonly Button cmdStop;
        private readonly Button cmdClose;
        private readonly Label lblStatus;
        private readonly ListView lvResults;
        private readonly TextBox txtReport;
        /// <summary>
        /// Collects the whole report during a search; it is cleared at each Search and shown in
        /// txtReport in the finally block of cmdSearch_Click.
        /// </summary>
        private readonly StringBuilder m_strbReport = new StringBuilder();
        /// <summary>
        /// Set by Stop or by closing the form, and read by the search only through CheckForCancel.
        /// </summary>
        private bool m_bCancel;

        protected dlgInteractionSearchTool()
        {
            var lblConfidence = new Label { Text = "Significance level (p-value):", AutoSize = true, Location = new Point(8, 12) };
            nudConfidence = new NumericUpDown
            {
                DecimalPlaces = 3, Increment = 0.01m, Minimum = 0.001m, Maximum = 1m, Value = 0.05m,
                Location = new Point(170, 9), Size = new Size(70, 20)
            };
            cmdSearch = new Button { Text = "Search", Location = new Point(250, 7), Size = new Size(80, 25) };
            cmdStop = new Button { Text = "Stop", Enabled = false, Location = new Point(336, 7), Size = new Size(80, 25) };
            lblStatus = new Label
            {
                AutoSize = false, Location = new Point(424, 12), Size = new Size(368, 18),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            lvResults = new ListView
            {
                View = View.Details, FullRowSelect = true, GridLines = true,
                Location = new Point(8, 40), Size = new Size(784, 200),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
            };
            lvResults.Columns.Add("Model", 260);
            lvResults.Columns.Add("Parameters", 80, HorizontalAlignment.Right);
            lvResults.Columns.Add("Log-likelihood", 100, HorizontalAlignment.Right);
            lvResults.Columns.Add("Chi-square", 90, HorizontalAlignment.Right);
            lvResults.Columns.Add("p-value", 80, HorizontalAlignment.Right);
            lvResults.Columns.Add("Gain in Pct. Cert.", 110, HorizontalAlignment.Right);
            txtReport = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                BackColor = SystemColors.Window, Font = new Font("Courier New", 8.25f),
                Location = new Point(8, 248), Size = new Size(784, 250),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            cmdClose = new Button
            {
                Text = "Close", DialogResult = DialogResult.OK, Location = new Point(712, 506), Size = new Size(80, 25),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };

            Text = "Interaction Search Tool";
            ClientSize = new Size(800, 539);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdClose;
            Controls.AddRange(new Control[] { lblConfidence, nudConfidence, cmdSearch, cmdStop, lblStatus, lvResults, txtReport, cmdClose });

            cmdSearch.Click += cmdSearch_Click;
            cmdStop.Click += (sender, e) => m_bCancel = true;
            // Closing the form while a search is pumping messages also asks the search to stop, so
            // the loop does not keep reporting to a form that is closing.
            FormClosing += (sender, e) => m_bCancel = true;
        }

        /// <summary>The analysis dialog the search was started from.</summary>
        protected dlgAnalysis AnalysisDlg { get; private set; }

        /// <summary>A pair's interaction is charted when its p-value is at or below this level.</summary>
        protected double Confidence
        {
            get { return (double)nudConfidence.Value; }
            // Out-of-range values are clamped instead of throwing: 0 becomes 0.001 and 5 becomes
            // 1.
            set { nudConfidence.Value = Math.Min(nudConfidence.Maximum, Math.Max(nudConfidence.Minimum, (decimal)value)); }
        }

        /// <summary>
        /// Shows the dialog over the analysis dialog; the search runs when the user clicks Search.
        /// </summary>
        public void BeginInteractionSearchTool(dlgAnalysis oAnalysisDlg)
        {
            AnalysisDlg = oAnalysisDlg;
            // Modal over the analysis dialog; AnalysisDlg is set first so that RunSearch can use
            // it.
            ShowDialog(oAnalysisDlg);
        }

        /// <summary>
        /// Runs the interaction search with the data of the exercise, reporting to this dialog.
        /// </summary>
        protected abstract void RunSearch();

        private void cmdSearch_Click(object sender, EventArgs e)
        {
            lvResults.Items.Clear();
            m_strbReport.Length = 0;
            txtReport.Text = "";
            // Resets the stop flag, which a previous Stop or an earlier search may have left set.
            m_bCancel = false;
            // Search, Close and the level are disabled because DoEvents in the callbacks processes
            // clicks, and a second Search or a change of level mid-run would re-enter or change
            // the search.
            cmdSearch.Enabled = false;
            cmdClose.Enabled = false;
            nudConfidence.Enabled = false;
            cmdStop.Enabled = true;
            Cursor oCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                RunSearch();
                // A search that returns after Stop is reported as stopped, not as failed; the rows
                // and report text gathered so far are kept.
                lblStatus.Text = m_bCancel ? "Search stopped." : "Search complete.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = "";
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = oCursor;
                cmdStop.Enabled = false;
                cmdSearch.Enabled = true;
                cmdClose.Enabled = true;
                nudConfidence.Enabled = true;
                // Runs on success, error and stop alike, so a partial report is still shown after
                // an exception.
                txtReport.Text = m_strbReport.ToString();
            }
        }

        /// <summary>
        /// The search reports double.Epsilon where a column has no meaning (the main-effects row,
        /// or a model whose estimate failed); such cells stay empty.
        /// </summary>
        private static string Format(double d, string strFormat)
        {
            // Exact comparison works because the search passes double.Epsilon itself as a marker;
            // any other value, including 0, is printed.
            return d == double.Epsilon ? "" : d.ToString(strFormat, CultureInfo.CurrentCulture);
        }

        #region IInteractionSearchProgress Members

        public void ShowProgress()
        {
            lblStatus.Visible = true;
        }

        public void AddMessage(string strText, double dProgress)
        {
            lblStatus.Text = String.Format("{0} ({1:0}%)", strText, dProgress);
            // Repaints the status label and handles pending input between steps of the search.
            System.Windows.Forms.Application.DoEvents();
        }

        public bool CheckForCancel()
        {
            // Lets the Stop button be clicked while the search runs on this thread.
            System.Windows.Forms.Application.DoEvents();
            return m_bCancel;
        }

        public void AddChart(InteractionSearchChart chart)
        {
            // Writes a heading, then a tab-separated table with the second attribute's levels
            // across the top and one row per first-attribute level.
            m_strbReport.AppendFormat("{0} x {1} (p-value {2:0.0000})", chart.Attribute1, chart.Attribute2, chart.PValue).AppendLine();
            m_strbReport.Append('\t').AppendLine(String.Join("\t", chart.Levels2));
            for (int i = 0; i < chart.Effects.GetLength(0); i++)
            {
                // A row past the end of Levels1 gets an empty label but still prints its effects,
                // so the table never indexes past the label array.
                m_strbReport.Append(i < chart.Levels1.Length ? chart.Levels1[i] : "");
                for (int j = 0; j < chart.Effects.GetLength(1); j++)
                    m_strbReport.Append('\t').Append(chart.Effects[i, j].ToString("0.00000", CultureInfo.CurrentCulture));
                m_strbReport.AppendLine();
            }
            m_strbReport.AppendLine();
        }

        public void AddReport(string strLabel, int iNumParameters, double dLogLikelihood, double dChiSquare,
                              double dPValue, double dPctCertaintyGain, IReportGrid report)
        {
            // The row appears immediately, while the matching text goes into the buffer and only
            // becomes visible when the search ends.
            lvResults.Items.Add(new ListViewItem(new[]
            {
                strLabel,
                iNumParameters.ToString(CultureInfo.CurrentCulture),
                Format(dLogLikelihood, "0.00000"),
                Format(dChiSquare, "0.00000"),
                Format(dPValue, "0.0000"),
                Format(dPctCertaintyGain, "0.00000")
            }));
            m_strbReport.AppendLine("** " + strLabel + " **");
            // A model with no report grid still gets its heading and a blank line in the text.
            if (report != null)
                m_strbReport.AppendLine(report.ToString());
            m_strbReport.AppendLine();
            System.Windows.Forms.Application.DoEvents();
        }

        #endregion
    }
}
