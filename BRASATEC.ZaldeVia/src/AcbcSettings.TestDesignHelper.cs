/*
 * Supplies a logit estimation with the three interfaces it needs while a test design is run from
 * the ACBC settings control. Progress messages and cancel checks are forwarded to the progress
 * meter passed in. The settings come from a new LogitProjectSettings object, so only its default
 * values are reported. Report output is thrown away.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CoUtilGraphLib;
using FarPoint.Win;
using FarPoint.Win.Spread;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Analysis.CBC;
using Constraint = BRASATEC.Data.Conjoint.Constraint;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    public partial class AcbcSettings : UserControl, IQuickPrint
    {
        /// <summary>
        /// Each instance is tied to one progress meter, which it uses for both progress messages
        /// and cancel checks.
        /// </summary>
        private class TestDesignHelper : ILogitProgress, ILogitSettings, IReportGrid
        {
            private readonly IProgressMeter m_form;
            private readonly LogitProjectSettings m_settings;
            public TestDesignHelper(IProgressMeter oForm)
            {
                m_form = oForm;
                // A fresh settings object, so every setting this class reports is one of its
                // defaults.
                m_settings = new LogitProjectSettings();
            }

            #region ILogitProgress Members

            public void ShowProgress()
            {}

            public void HideProgress()
            {}

            public void AddMessage(string strText, double dProgress)
            {
                // Progress is read as a fraction and scaled to a percentage; the int cast
                // truncates, so 0.425 becomes 42 and 0.999 becomes 99.
                m_form.SetPosition((int)(dProgress * 100), strText);
            }

            public bool CheckForCancel()
            {
                return m_form.CheckForCancel();
            }

            #endregion

            #region ILogitSettings Members

            public LogitReportDetail ReportDetail
            {
                get { return m_settings.ReportDetailDefault; }
            }

            public double StepValue
            {
                get { return m_settings.StepValueDefaults.Value; }
            }

            public int MaxIterations
            {
                get { return m_settings.MaxIterationsDefaults.Value; }
            }

            public double ConvergenceLimit
            {
                get { return m_settings.ConvergenceLimitDefaults.Value; }
            }

            public IEnumerable<Constraint> Constraints
            {
                // No constraints are supplied; callers receive null, not an empty sequence.
                get { return null; }
            }

            #endregion

            #region IReportGrid Members

            /// <summary>
            /// All report-grid members do nothing.
            /// </summary>
            public void Clear() 
            {}
            
            public void BeginWriting(bool bAddTab, string strTitle = "")
            {}

            public void AddTab(string strTitle = "")
            {}

            public void Write(object obj, StringAlignment alignment = StringAlignment.Near, FontStyle fstyle = FontStyle.Regular, ReportGridCellStyles cstyle = ReportGridCellStyles.Normal)
            {}

            public void Write()
            {}

            public void LineFeed(int iNumRows = 1)
            {}

            public void FinishedWriting()
            {}

            public int Precision
            {
                // Precision is fixed at 5.
                get { return 5; }
            }

            #endregion
        }
    }
}
