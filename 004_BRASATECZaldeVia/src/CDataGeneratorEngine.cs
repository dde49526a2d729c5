using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Generates respondents for the open study by answering its survey with the program's
    /// responder. RunSimple runs the survey's script (survey.pl in the study's folder under
    /// HtDocsFolder) locally as a CGI process, one respondent after another. Errors of single
    /// respondents are collected in EventLog and do not stop the run.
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
        /// a draw falls above Settings.CompletionRate. A cancel through Progress sets Canceled and
        /// ends the run after the current respondent.
        /// </summary>
        public void RunSimple()
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            List<string> oQuestionNames = oStudy.QuestionManager.Cast<IQuestion>().Select(q => q.Name).ToList();
            Random oRandom = new Random();

            for (int iResp = 1; iResp <= Settings.TotalRespondents && !Canceled; iResp++)
            {
                if (Progress != null)
                {
                    Progress.SendMessage("Generating respondent " + iResp + " of " + Settings.TotalRespondents);
                    Progress.SendProgress(GlobalMethods.ToPercentage(iResp - 1, Settings.TotalRespondents, 100));
                    if (Progress.CheckForCancel())
                    {
                        Canceled = true;
                        break;
                    }
                }

                using (CCgiWebDriver oDriver = new CCgiWebDriver
                {
                    HtDocsFolder = HtDocsFolder,
                    TargetFile = Path.Combine(oStudy.Name, SurveyScript),
                    Destination = "http://127.0.0.1/" + oStudy.Name + "/" + SurveyScript,
                })
                {
                    CDataGeneratorRespondent oRespondent = new CDataGeneratorRespondent(oDriver);
                    CRestDataGeneratorResponder oResponder = new CRestDataGeneratorResponder
                    {
                        AnswerRate = Settings.AnswerRate,
                        Drop = oRandom.Next(100) >= Settings.CompletionRate,
                        QuestionNames = oQuestionNames,
                        DefinedValues = DefinedValues,
                        Respondent = oRespondent,
                    };
                    RunRespondent(oResponder, oRespondent, iResp);
                }
            }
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
                m_oEventLog.AppendLine(string.Format("Respondent {0} (generated {1}), question '{2}': {3}", oRespondent.RespondentNumber, iResp, strName, ex.Message));
            }
        }
    }
}
