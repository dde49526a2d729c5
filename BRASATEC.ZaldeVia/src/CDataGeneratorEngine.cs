using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Generates respondents for the open study by answering its survey with the program's
    /// responder. RunSimple runs the survey's script (survey.pl in the study's folder under
    /// HtDocsFolder) locally as a CGI process; a Remote run answers the survey at Settings.Url on
    /// its web server instead. Settings.SimultaneousRespondents respondents answer at a time. Errors
    /// of single respondents are collected in EventLog and do not stop the run.
    /// </summary>
    public class CDataGeneratorEngine
    {
        private const string SurveyScript = "survey.pl";
        private readonly StringBuilder m_oEventLog = new StringBuilder();

        public IReporter Progress { get; set; }
        public CDataGeneratorSettings Settings { get; set; }
        public CDataGeneratorFieldLogic DefinedValues { get; set; }
        public bool Remote { get; set; }
        public IWin32Window Parent { get; set; }
        public string HtDocsFolder { get; set; }
        public bool Canceled { get; set; }

        public bool ContainsErrors
        {
            get { return m_oEventLog.Length > 0; }
        }

        public string EventLog
        {
            get { return m_oEventLog.ToString(); }
        }

        /// <summary>
        /// Settings.TotalRespondents respondents, each dropping out before a random question when
        /// a draw falls above Settings.CompletionRate. The survey runs with the settings' test-mode
        /// options (start question, removed skip logic and randomization, shown names), and with
        /// UseStartingRespondentNumber the respondents take the numbers from StartingRespondentNumber
        /// on. A cancel through Progress sets Canceled and ends the run after the current respondents.
        /// </summary>
        public void RunSimple()
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            List<string> oQuestionNames = oStudy.QuestionManager.Cast<IQuestion>().Select(q => q.Name).ToList();
            int lFirst;
            if (!Settings.UseStartingRespondentNumber || !int.TryParse(Settings.StartingRespondentNumber, out lFirst))
            {
                lFirst = 0;
            }
            var oOptions = new CRunSurveyOptions
            {
                SkipToQuestion = Settings.StartQuestion,
                UseSkipToQuestion = Settings.UseStartQuestion,
                RemoveSkipLogic = Settings.RemoveSkipLogic,
                RemoveRandomization = Settings.RemoveRandomization,
                ShowQuestionName = Settings.ShowQuestionNames,
                ShowVariableName = Settings.ShowVariableNames,
                UseInternalRespondent = lFirst > 0,
            };

            try
            {
                RunRespondents(oQuestionNames, oOptions, lFirst);
            }
            catch (AggregateException ex)
            {
                // A failure outside the answers (the survey not reached) ends the run with its own message.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private void RunRespondents(List<string> oQuestionNames, CRunSurveyOptions oOptions, int lFirst)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            Random oRandom = new Random();
            Parallel.For(1, Settings.TotalRespondents + 1, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, Settings.SimultaneousRespondents) }, (iResp, oLoop) =>
            {
                bool bDrop;
                lock (m_oEventLog)
                {
                    if (Progress != null && !Canceled)
                    {
                        Progress.SendMessage("Generating respondent " + iResp + " of " + Settings.TotalRespondents);
                        Progress.SendProgress(GlobalMethods.ToPercentage(iResp - 1, Settings.TotalRespondents, 100));
                        Canceled = Progress.CheckForCancel();
                    }
                    if (Canceled)
                    {
                        oLoop.Stop();
                        return;
                    }
                    bDrop = oRandom.Next(100) >= Settings.CompletionRate;
                }
                CRunSurveyOptions oRespondentOptions = oOptions.Clone();
                oRespondentOptions.InternalRespondentNumber = (lFirst + iResp - 1).ToString();

                using (CDataGeneratorWebDriver oDriver = Remote
                    ? (CDataGeneratorWebDriver)new CHttpWebDriver { Destination = Settings.Url }
                    : new CCgiWebDriver
                    {
                        HtDocsFolder = HtDocsFolder,
                        TargetFile = Path.Combine(oStudy.Name, SurveyScript),
                        Destination = "http://127.0.0.1/" + oStudy.Name + "/" + SurveyScript,
                    })
                {
                    CDataGeneratorRespondent oRespondent = new CDataGeneratorRespondent(oDriver) { TestModeSettings = oRespondentOptions.ToPerlTestModeSettings() };
                    CRestDataGeneratorResponder oResponder = new CRestDataGeneratorResponder
                    {
                        AnswerRate = Settings.AnswerRate,
                        Drop = bDrop,
                        QuestionNames = oQuestionNames,
                        // Each respondent's logic sees its own answers (respondents answer at the same time).
                        DefinedValues = DefinedValues.Clone(),
                        Respondent = oRespondent,
                    };
                    RunRespondent(oResponder, oRespondent, iResp);
                }
            });
        }

        /// <summary>
        /// Answers page after page until the survey's last page, or until the responder stops (a
        /// dropping respondent) or reports an error.
        /// </summary>
        private void RunRespondent(CDataGeneratorResponder oResponder, CDataGeneratorRespondent oRespondent, int iResp)
        {
            try
            {
                oResponder.Begin();
                oRespondent.GetFirstPage();
                do
                {
                    oResponder.AnswerPageQuestions();
                }
                while (oRespondent.GetNextPage());
            }
            catch (ResponderStopException)
            {
                // The respondent leaves the survey here and stays incomplete.
            }
            catch (ResponderErrorException ex)
            {
                string strName;
                oRespondent.ReportingInfo.TryGetValue("name", out strName);
                lock (m_oEventLog)
                {
                    m_oEventLog.AppendLine(string.Format("Respondent {0} (generated {1}), question '{2}': {3}", oRespondent.RespondentNumber, iResp, strName, ex.Message));
                }
            }
        }
    }
}
