/*
 * Dialog that shows the caller's CDataGeneratorSettings in a property grid, which edits that
 * object directly, and runs the data generator with them on Generate. Settings must be set before
 * Generate is used. For a local run the study is prepared fresh in a folder under the temp path; a
 * remote run uses the settings' Url. The outcome, any errors or an exception message, goes to the
 * log box rather than a message box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Field > Generate Data: edits the data generator's settings (Settings) and generates respondents with
    /// them: Remote (Field's run) answers the survey on the web server at the settings' Url, otherwise a
    /// copy of the study's survey in the temp folder.
    /// </summary>
    public class DataGeneratorForm : Form
    {
        private readonly PropertyGrid pgSettings;
        private readonly TextBox txtLog;
        private CDataGeneratorSettings m_oSettings;

        public DataGeneratorForm()
        {
            Text = "Generate Data";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 560);

            pgSettings = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            txtLog = new TextBox { Dock = DockStyle.Bottom, Height = 120, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdClose = new Button { Text = "Close", DialogResult = DialogResult.OK };
            var cmdGenerate = new Button { Text = "Generate", AutoSize = true };
            cmdGenerate.Click += cmdGenerate_Click;
            oButtons.Controls.Add(cmdClose);
            oButtons.Controls.Add(cmdGenerate);
            Controls.Add(pgSettings);
            Controls.Add(txtLog);
            Controls.Add(oButtons);
            CancelButton = cmdClose;
        }

        public bool Remote { get; set; }

        public CDataGeneratorSettings Settings
        {
            get { return m_oSettings; }
            // Setting the object also shows it in the grid, so later grid edits change this same
            // instance.
            set { m_oSettings = value; pgSettings.SelectedObject = value; }
        }

        private void cmdGenerate_Click(object sender, EventArgs e)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The temp folder is the engine's HtDocsFolder, and a local study goes in a
                // subfolder named after the study.
                string strHtDocs = Path.GetTempPath();
                string strStudyPath = Remote ? Settings.Url : Path.Combine(strHtDocs, oStudy.Name);
                if (!Remote)
                {
                    // The earlier local copy and its data are deleted so every local run starts
                    // from a freshly prepared folder.
                    if (Directory.Exists(strStudyPath))
                    {
                        Directory.Delete(strStudyPath, true);
                    }
                    GlobalMethods.PrepareTestStudyFolder(null, oStudy, strStudyPath);
                }

                // Defined values are turned into field logic only when UseDefinedValues is set;
                // otherwise the engine gets an empty rule set.
                Dictionary<string, List<string>> oFieldLogic = Settings.UseDefinedValues
                    ? CDataGeneratorFieldLogic.ValuesToLogic(Settings.DefinedValues, ScriptMethods.GetAuthoringVariableSymbolTable())
                    : new Dictionary<string, List<string>>();
                var oEngine = new CDataGeneratorEngine
                {
                    Settings = Settings,
                    DefinedValues = new CDataGeneratorFieldLogic(oFieldLogic),
                    Remote = Remote,
                    Parent = this,
                    HtDocsFolder = strHtDocs,
                };
                oEngine.RunSimple();
                // The count shown is the requested TotalRespondents from the settings; for a
                // remote run the location shown is the Url.
                txtLog.Text = oEngine.ContainsErrors
                    ? "Errors while generating data:" + Environment.NewLine + oEngine.EventLog
                    : String.Format("Generated {0} respondent(s) into {1}.", Settings.TotalRespondents, strStudyPath);
            }
            catch (Exception ex)
            {
                txtLog.Text = "Unable to generate data." + Environment.NewLine + ex.Message;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
    }
}
