/*
 * Simulates one respondent answering the questions on a survey page. AnswerPageQuestions sets up
 * the random generator, may choose a stop question, builds the loop suffix, and then walks the
 * page's data fields, dispatching each one on its type element to an answer method. Those methods
 * pick a random value or a predefined one from GetDefinedValue. Every choice goes through
 * AnswerQuestion, which records it in Respondent.DataAnswers and in DefinedValues.SubmittedAnswers
 * under the loop-suffixed key, runs an abstract page action, and raises events. Subclasses supply
 * the page actions and may override any answer method; Begin must run before each new respondent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using BRASATEC.Data.Legacy;
using BRASATEC.ZaldeVia;
using BRASATEC.Forms;
using BRASATEC.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base class for responders that fill survey pages. A subclass implements the abstract actions
    /// that actually touch the page. Randomizer, StopQuestion and LoopSuffix are shared by every
    /// answer method during one respondent, so they are cleared by Begin and not by the individual
    /// page calls.
    /// </summary>
    public abstract class CDataGeneratorResponder
    {
        // Fields  
        protected const string LoremIpsum = 
            "Lorem ipsum dolor sit amet, consectetur adipisicing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.";
        
        /// <summary>
        /// Generator used for every random choice. It is null between respondents until
        /// AnswerPageQuestions creates it, either unseeded (respondent number 0) or seeded by
        /// SWckRand from the respondent number.
        /// </summary>
        protected Random Randomizer;

        /// <summary>
        /// Invariant number format, so decimal answers such as "3.25" use a dot no matter which
        /// culture the machine runs under.
        /// </summary>
        protected readonly IFormatProvider FormatProvider = CultureInfo.InvariantCulture.NumberFormat;
        
        /// <summary>
        /// Text such as ".2.1" built by GetLoopSuffix. It is appended to keys for DefinedValues
        /// lookups and for SubmittedAnswers, but not to the keys in Respondent.DataAnswers.
        /// </summary>
        protected string LoopSuffix;

        /// <summary>
        /// Name of the question at which HandleStopQuestion is called. It is chosen at most once
        /// between calls to Begin, and only when Drop is set.
        /// </summary>
        protected string StopQuestion;
        
        // Events  
        public delegate void RespondentEvent(ResponderEventArgs e);

        /// <summary>
        /// Raised before and after the page, each question and each recorded variable. Each call
        /// passes a new ResponderEventArgs carrying the Respondent and LoopSuffix.
        /// </summary>
        public event RespondentEvent ResponderAction;

        // Properties  
        public int AnswerRate { get; set; }

        /// <summary>
        /// When true, AnswerPageQuestions picks a random stop question at or after the first
        /// question of the current page.
        /// </summary>
        public bool Drop { get; set; }
        
        /// <summary>
        /// Ordered names of the study's questions. The stop question is drawn from this list by
        /// position.
        /// </summary>
        public List<string> QuestionNames { get; set; }
        
        /// <summary>
        /// Source of predefined answers (Compute) and the store of submitted answers keyed by
        /// variable plus loop suffix.
        /// </summary>
        public CDataGeneratorFieldLogic DefinedValues { get; set; }
        
        /// <summary>
        /// The respondent being simulated: its data fields, recorded answers, reporting info, loops
        /// and numbers all come from here.
        /// </summary>
        public CDataGeneratorRespondent Respondent { get; set; }

        // Abstract actions
        protected abstract void ClickRadioCheckBox(string strName, string strValue);

        /// <summary>
        /// Receives one finished grid cell name, with the name and value already joined by the
        /// caller (for example "q_r1" and "3" become "q_r1_3").
        /// </summary>
        protected abstract void ClickRadioCheckBoxGrid(string strName);

        /// <summary>
        /// Used for combo-box layouts: ACBC BYO non-radio, calibration combos, free-format
        /// ComboVar, grid combos and combo rankings.
        /// </summary>
        protected abstract void ChooseComboBox(string strName, string strValue);

        protected abstract void TypeValueAttribute(string strName, string strValue);

        /// <summary>
        /// Used for values that are written rather than clicked: numeric, open-end, hidden, ranking
        /// and constant-sum entries, other-specify text and the "_input" field of text conjoints.
        /// </summary>
        protected abstract void SetValueAttribute(string strName, string strValue);

        /// <summary>
        /// The whole semantic differential question element is passed along, so the subclass can
        /// read the scale it needs to place the slider.
        /// </summary>
        protected abstract void MoveSlider(string strName, string strValue, XElement oSemDiffQuest);

        /// <summary>
        /// Called with the bare question name when the stop question is reached in the page loop,
        /// or with key plus loop suffix when DefinedValues reports an early stop.
        /// </summary>
        protected abstract void HandleStopQuestion(string strQuestionName);

        // Methods
        public void AnswerPageQuestions()
        {
            // The page's question elements, processed in list order by AnswerQuestionLoop.
            List<XElement> oDataFields = Respondent.DataFields;
            bool bReset = false;

            // With no generator and respondent number 0, an unseeded Random is used and flagged,
            // so the finally block clears it and the next page or respondent starts over.
            if (Randomizer == null && Respondent.RespondentNumber == 0)
            {
                bReset = true;
                Randomizer = new Random();
            }
            // A nonzero respondent number gets a deterministic seed, so the same number reproduces
            // the same answers. This generator is not cleared in the finally block; it persists
            // across pages until Begin.
            if (Randomizer == null && Respondent.RespondentNumber != 0)
            {
                SWckRand(Respondent.RespondentNumber);
            }
            // The stop question is drawn once per respondent, from the first question of this page
            // to the end of QuestionNames. Example: ten names with the page's first question at
            // index 4 gives Next(4, 10), so one of indices 4 to 9.
            if (Drop && StopQuestion == null && oDataFields.Count > 0 && Randomizer != null)
            {
                XElement nameNode = oDataFields[0].Element("name");
                string strName = nameNode.Value;
                int index = QuestionNames.FindIndex(q => q == strName);
                StopQuestion = QuestionNames[Randomizer.Next(index, QuestionNames.Count)];
            }

            // Computed before the first event, since every event carries LoopSuffix and every
            // recorded key uses it.
            LoopSuffix = GetLoopSuffix();

            FireBeforeAnswerAnyQuestions();

            // The finally block runs even when a ResponderErrorException escapes the loop, so the
            // flagged generator is still cleared and ProcessEvents still runs.
            try
            {
                AnswerQuestionLoop(oDataFields);
            }
            finally
            {
                if (bReset)
                {
                    // Reset this to null for the next respondent.
                    Randomizer = null;
                }
                // Gives the subclass a chance to process pending events once the page has been
                // answered or has failed.
                ProcessEvents();
            }
        }

        /// <summary>
        /// Empty hook. It runs after each page and whenever a free-format element is missing from
        /// the page.
        /// </summary>
        public virtual void ProcessEvents()
        {
        }

        /// <summary>
        /// Empty hook. It runs at the start of every AnswerQuestion, before the before-variable
        /// event.
        /// </summary>
        public virtual void HandleVariableEvents()
        {
        }

        /// <summary>
        /// Must run before each new respondent. Clearing Randomizer makes the next
        /// AnswerPageQuestions create or reseed it, and clearing StopQuestion allows a new one to
        /// be drawn.
        /// </summary>
        public virtual void Begin()
        {
            StopQuestion = null;
            Randomizer = null;
            LoopSuffix = null;
        }

        /// <summary>
        /// Answers every field in order. A RestartAnsweringPageException thrown anywhere inside,
        /// including from an event handler or page action, starts the whole page again. The
        /// generator is not reset, so the rerun draws new random values, and answers already
        /// written stay in DataAnswers until overwritten.
        /// </summary>
        protected void AnswerQuestionLoop(List<XElement> oDataFields)
        {
            bool restart = true;
            while (restart)
            {
                try
                {
                    foreach (XElement oQuest in oDataFields)
                    {
                        XElement oName = oQuest.Element("name");
                        // Reporting info is reset per question, so an error raised later names the
                        // current question. Individual handlers fill in field and message before
                        // steps that may fail.
                        Respondent.ReportingInfo["name"] = oName.Value;
                        Respondent.ReportingInfo["field"] = "";
                        Respondent.ReportingInfo["message"] = "";
                        XElement oType = oQuest.Element("type");
                        // The stop handler runs before this question's events and answers, so a
                        // subclass can end the respondent here by throwing.
                        if (oName.Value == StopQuestion)
                        {
                            HandleStopQuestion(StopQuestion);
                        }

                        FireBeforeAnswerCurrentQuestion(oQuest, oName.Value);
                        // The type is matched case-insensitively. A type that matches no case gets
                        // no answer, but both question events still fire for it.
                        switch (oType.Value.ToLower())
                        {
                            case "consum":                                
                                AnswerConstantSumQuestion(oQuest);
                                break;
                            case "freeformat":                                
                                AnswerFreeFormatQuestion(oQuest);
                                break;
                            case "grid":                                
                                AnswerGridQuestion(oQuest);
                                break;
                            case "numeric":                                
                                AnswerNumericQuestion(oQuest);
                                break;
                            case "openend":                                
                                AnswerOpenEndQuestion(oQuest);
                                break;
                            case "rank":                                
                                AnswerRankingQuestion(oQuest);
                                break;
                            case "select":                                
                                AnswerSelectQuestion(oQuest);
                                break;
                            case "semanticdiff":                                
                                AnswerSemanticDiffQuestion(oQuest);
                                break;
                            case "cbc":                                
                                AnswerCBCQuestion(oQuest);
                                break;
                            case "cva":                                
                                AnswerCVAQuestion(oQuest);
                                break;
                            case "cbcrat":
                            case "acarat":
                            case "acaimp":
                            case "acapar":
                                AnswerRadioConjointQuestion(oQuest);
                                break;
                            case "acacal":
                                AnswerTextConjointQuestion(oQuest);
                                break;
                            case "maxdiff":
                                AnswerMaxDiffQuestion(oQuest);
                                break;
                            case "acbcbyo":
                                AnswerACBCByoQuestion(oQuest);
                                break;
                            case "acbcscreener":
                                AnswerACBCScreenerQuestion(oQuest);
                                break;
                            case "acbcunacceptables":
                            case "acbcmusthave":
                                AnswerACBCMustHaveUnacceptable(oQuest);
                                break;
                            case "acbcchoicetask":
                                AnswerACBCChoiceTask(oQuest);
                                break;
                            case "acbccalibration":
                                AnswerACBCCalibration(oQuest);
                                break;
                            // These entries are answered by AnswerFreeFormatQuestion, which finds
                            // them through their freeformquest element.
                            case "customcbc":
                                // Handled in freeformat
                                break;
                            case "custommaxdiff":
                                // Handled in freeformat
                                break;
                            case "text/filler":
                                // Ignore field
                                break;
                            case "terminate":
                                // Ignore field
                                break;
                        }

                        FireAfterAnswerCurrentQuestion(oQuest, oName.Value);
                    }                    
                    // Fires only after a full pass that completed without a restart.
                    FireAfterAnswerAllQuestions();
                    restart = false;
                }
                catch (RestartAnsweringPageException)
                {
                    restart = true;
                }
            }
        }

        /// <summary>
        /// Build-your-own task: one variable per displayed attribute index, named name_index, whose
        /// value is one of that attribute's levels. Primary and conditional attribute data can
        /// force a variable to be blank, based on answers already given to its primary attributes.
        /// </summary>
        protected virtual void AnswerACBCByoQuestion(XElement oAcbcByoQuest)
        {
            XElement oName = oAcbcByoQuest.Element("name");
            XElement oAttrs = oAcbcByoQuest.Element("atts");
            XElement subtypeNode = oAcbcByoQuest.Element("subtype");
            // The reporting messages are set before the reads they describe, so a failure in those
            // steps reports this context.
            Respondent.ReportingInfo["name"] = oName.Value;
            Respondent.ReportingInfo["field"] = "attributes";
            Respondent.ReportingInfo["message"] =
                "No attributes were returned.  Check constructed list logic to return attributes. The following value was returned '" +
                oAttrs.Value + "'";
            // Attribute indices are collected in a HashSet, so duplicates in atts are dropped and
            // membership tests are constant time.
            string strName = oName.Value;
            // Level indices are so that we can determine which levels to pick for each attribute
            // and store each value in atts, along with the primary attribute lists and conditional atts
            var oAtts = new HashSet<string>(oAttrs.Value.Split(','));
            Respondent.ReportingInfo["field"] = "BYO Layout";
            Respondent.ReportingInfo["message"] =
                "BYO Layout is expected to be either Radio buttons or Combobox but found " +
                subtypeNode.Value;
            Action<string, string> oAction;
            // A subtype of exactly "radio" clicks; any other subtype uses the combo box.
            if (subtypeNode.Value == "radio")
            {
                oAction = ClickRadioCheckBox;
            }
            else
            {
                oAction = ChooseComboBox;
            }

            // Levels for each attribute index, taken from the comma-separated levs element with a
            // matching attindex.
            var levelsByAttrIndex = new Dictionary<string, string[]>();
            // For dependent attributes: the indices of the primary attributes they depend on.
            var primaryAttrsByAttrIndex = new Dictionary<string, string[]>();
            // For each primary attribute index: which values of each dependent attribute are
            // accepted, keyed by the dependent attribute's index.
            var conditionalAttrsByAttrIndexAndByAttrValue = new Dictionary<string, Dictionary<string, HashSet<string>>>();

            // One pass collects all attribute data before anything is answered, so the answering
            // loop below can look up any attribute.
            foreach (string strIndex in oAtts)
            {
                string[] levels =
                    oAcbcByoQuest.XPathSelectElement("/levs[@attindex=\"" + strIndex + "\"]")
                        .Value.Split(',');
                levelsByAttrIndex.Add(strIndex, levels);
                XElement primaryAtts = oAcbcByoQuest.XPathSelectElement("/primaryatts[@attindex=\"" +
                                                                        strIndex + "\"]");
                if (primaryAtts != null)
                {
                    primaryAttrsByAttrIndex.Add(strIndex, primaryAtts.Value.Split(','));
                }
                XElement conditionalAtts =
                    oAcbcByoQuest.XPathSelectElement("/conditionalatts[@attindex=\"" + strIndex +
                                                     "\"]");
                if (conditionalAtts != null)
                {
                    // Each conditionalatt element supplies its att attribute as the key and its
                    // comma-separated value as the accepted set.
                    var conditionalAttrsByAttrValue = new Dictionary<string, HashSet<string>>();
                    foreach (
                        XElement conditionalAtt in conditionalAtts.Elements("conditionalatt"))
                    {
                        string attIndex = conditionalAtt.Attribute("att").Value;
                        string[] attrValues = conditionalAtt.Value.Split(',');
                        conditionalAttrsByAttrValue.Add(attIndex, new HashSet<string>(attrValues));
                    }
                    conditionalAttrsByAttrIndexAndByAttrValue.Add(strIndex,
                        conditionalAttrsByAttrValue);
                }
            }
            // Attributes are answered in the HashSet's enumeration order. A primary attribute's
            // answer only counts for a dependent one if the primary was answered earlier, either
            // in this loop or before it.
            var attributeIterator = new Queue<string>(oAtts);
            // A parsed copy receives a variable element naming the current attribute variable, so
            // DefinedValues can tell which variable is being asked without the page's own XML
            // being changed.
            XElement question = XElement.Parse(oAcbcByoQuest.ToString());
            question.Add(new XElement("variable"));
            while (attributeIterator.Count > 0)
            {
                string strAttrIndex = attributeIterator.Dequeue();
                string[] levels = levelsByAttrIndex[strAttrIndex];
                string strAttrName = strName + "_" + strAttrIndex;
                // The random level is the default. A defined value replaces it only if it is one
                // of the levels; otherwise the random level is kept and no error is raised.
                string strUserAnswer = levels[Randomizer.Next(levels.Length)];
                question.SetElementValue("variable", strAttrName);
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, strAttrName, false, out bIgnore);
                if (strDefinedValue != null && levels.Contains(strDefinedValue))
                {
                    strUserAnswer = strDefinedValue;
                }
                // This attribute depends on primary attributes, so its answer is only kept if one
                // of them allows it.
                if (primaryAttrsByAttrIndex.ContainsKey(strAttrIndex))
                {
                    // Any() with oAtts.Contains checks whether at least one of its primary
                    // attributes is displayed at all.
                    if (!primaryAttrsByAttrIndex[strAttrIndex].Any(oAtts.Contains))
                    {
                        // this value exists outside of the display and should be ignored (changed to empty)
                        strUserAnswer = "";
                    }
                    else
                    {
                        // The answer survives only if some displayed primary has a recorded answer
                        // inside that primary's accepted set for this attribute. Example: primary
                        // 1 accepts {"2","4"} for attribute 3; if name_1 holds "4", attribute 3
                        // keeps its level, otherwise it becomes blank.
                        string strOriginalAnswer = strUserAnswer;
                        strUserAnswer = "";
                        foreach (string strPrimaryAttrIndex in primaryAttrsByAttrIndex[strAttrIndex])
                        {
                            if (oAtts.Contains(strPrimaryAttrIndex))
                            {
                                var acceptedAttrValues =
                                    conditionalAttrsByAttrIndexAndByAttrValue[strPrimaryAttrIndex][strAttrIndex];
                                string strAnsweredPAttr = strName + "_" + strPrimaryAttrIndex;
                                if (Respondent.DataAnswers.ContainsKey(strAnsweredPAttr) &&
                                    acceptedAttrValues.Contains(Respondent.DataAnswers[strAnsweredPAttr]))
                                {
                                    // this value exists inside of the display and should be unchanged
                                    strUserAnswer = strOriginalAnswer;
                                    break;
                                }
                            }
                        }
                    }
                    // A blank answer is still passed through AnswerQuestion with no action, so
                    // events fire and SubmittedAnswers gets "". It is then removed from
                    // DataAnswers, so the variable reads as unanswered.
                    if (strUserAnswer == "")
                    {
                        AnswerQuestion(question, strAttrName, strUserAnswer, null);
                        Respondent.DataAnswers.Remove(strAttrName);
                        continue; // this unanswers the question
                    }
                }
                // A non-blank answer is recorded and applied with the radio or combo action chosen
                // above.
                AnswerQuestion(question, strAttrName, strUserAnswer, oAction);
            }
        }

        /// <summary>
        /// Screener: each of the concepts cards gets a variable name_1 to name_n holding "1" or
        /// "0", and each one is clicked.
        /// </summary>
        protected virtual void AnswerACBCScreenerQuestion(XElement oAcbcScreenerQuest)
        {
            XElement oName = oAcbcScreenerQuest.Element("name");
            XElement oCards = oAcbcScreenerQuest.Element("concepts");
            string strName = oName.Value;
            // The explicit cast parses the element's text as an integer, so a missing or
            // non-numeric concepts element throws here.
            int iCards = (int) oCards;
            XElement question = XElement.Parse(oAcbcScreenerQuest.ToString());
            question.Add(new XElement("variable"));
            for (int i = 1; i <= iCards; i++)
            {
                string clickName = strName + "_" + i;
                question.SetElementValue("variable", clickName);
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, clickName, false, out bIgnore);
                string strDefinedClick;
                // Only an exact "1" or "0" defined value is used; anything else, including no
                // value, falls back to a coin flip.
                if (strDefinedValue == "1" || strDefinedValue == "0")
                {
                    strDefinedClick = strDefinedValue;
                }
                else
                {
                    // NextDouble() is in [0, 1), so ">= .5" chooses "1" half of the time.
                    strDefinedClick = Randomizer.NextDouble() >= .5 ? "1" : "0";
                }
                AnswerQuestion(question, clickName, strDefinedClick, ClickRadioCheckBox);
            }
        }

        /// <summary>
        /// Must-have or unacceptable list: one value from the values element is chosen. A defined
        /// value must be a whole number; one that is negative or not in the list becomes "0", and a
        /// non-number throws. Example: values 1,2,3 with defined "5" gives "0".
        /// </summary>
        protected virtual void AnswerACBCMustHaveUnacceptable(XElement oAcbcQuest)
        {
            XElement oName = oAcbcQuest.Element("name");
            string[] values =
                oAcbcQuest.Element("values")
                    .Elements("value")
                    .Select(x => x.Value)
                    .ToArray();
            bool bIgnore;
            string strName = oName.Value;
            string strDefinedValue = GetDefinedValue(oAcbcQuest, strName, false, out bIgnore);
            if (strDefinedValue == null)
            {
                strDefinedValue = values[Randomizer.Next(values.Length)];
            }
            else
            {
                int iDefinedValue;
                if (int.TryParse(strDefinedValue, out iDefinedValue))
                {
                    if (iDefinedValue < 0 || !values.Contains(strDefinedValue))
                    {
                        strDefinedValue = "0";
                    }
                }
                else
                {
                    throw new ResponderErrorException("Expected a whole number for " + strName + " but found: " + strDefinedValue);
                }
            }
            AnswerQuestion(oAcbcQuest, strName, strDefinedValue, ClickRadioCheckBox);
        }

        /// <summary>
        /// Choice tasks use the generic conjoint path with radio clicks, so the answer is an
        /// integer drawn from min to max or a defined value within that range.
        /// </summary>
        protected virtual void AnswerACBCChoiceTask(XElement oAcbcQuest)
        {
            AnswerConjointQuestion(oAcbcQuest, ClickRadioCheckBox);
        }

        /// <summary>
        /// Calibration: the value is one of the values list. A defined value is read as a 1-based
        /// position into that list, and the combo or radio action depends on scaletype.
        /// </summary>
        protected virtual void AnswerACBCCalibration(XElement oAcbcQuest)
        {
            XElement oName = oAcbcQuest.Element("name");
            XElement oValues = oAcbcQuest.Element("values");
            Action<string, string> oAction;
            if (oAcbcQuest.Element("scaletype").Value == "combo")
            {
                oAction = ChooseComboBox;
            }
            else
            {
                oAction = ClickRadioCheckBox;
            }
            string strName = oName.Value;
            string[] values =
                oValues.Elements("value").Select(x => x.Value).ToArray();
            // The random value is passed as the default; AnswerConjointVariableDistinctValues
            // swaps in values[n-1] when a defined value n exists.
            AnswerConjointVariableDistinctValues(oAcbcQuest, strName, values[Randomizer.Next(values.Length)], values, oAction);
        }

        /// <summary>
        /// A plain CBC question uses its own name and the non-custom variable naming.
        /// </summary>
        protected virtual void AnswerCBCQuestion(XElement oCBCQuest)
        {
            XElement oName = oCBCQuest.Element("name");
            AnswerCBCHelper(oCBCQuest, oName.Value, false);
        }

        /// <summary>
        /// Only a single CVA with numeric input types its value into a field; every other CVA form
        /// is answered by radio click.
        /// </summary>
        protected virtual void AnswerCVAQuestion(XElement oCVAQuest)
        {
            if (oCVAQuest.Element("subtype").Value == "single")
            {
                if (oCVAQuest.Element("inputtype").Value == "numeric")
                {
                    AnswerTextConjointQuestion(oCVAQuest);
                }
                else
                {
                    AnswerRadioConjointQuestion(oCVAQuest);
                }
            }
            else
            {
                AnswerRadioConjointQuestion(oCVAQuest);
            }
        }

        /// <summary>
        /// Constant-sum question: skipped at random unless required, then split between name_index
        /// variables by AnswerConstantSumHelper, with other-specify text for each index that gets a
        /// value.
        /// </summary>
        protected virtual void AnswerConstantSumQuestion(XElement oCsQuest)
        {
            if (!ShouldAnswer(oCsQuest))
            {
                return;
            }
            XElement oIndices = oCsQuest.Element("indices");
            XElement oName = oCsQuest.Element("name");
            XElement oConstantSum = oCsQuest.Element("consum");
            // Indices are split on commas, and each one becomes a name_index variable.
            string[] oIndicesValue = oIndices.Value.Split(',');
            string strName = oName.Value;
            Func<string, string> oGetName = (s) => strName + '_' + s;            
            Action<string> oOtherSpecify = (s) => AnswerOtherSpecify(oCsQuest, s);
            AnswerConstantSumHelper(oCsQuest, oIndicesValue, oConstantSum.Value, oGetName, oOtherSpecify);
        }

        /// <summary>
        /// Custom CBC variables are named after the linked free-format question, taken from
        /// freeformquest, and bCustom switches the variable naming in AnswerCBCHelper.
        /// </summary>
        protected virtual void AnswerCustomCBCQuestion(XElement oCustomCBC)
        {
            XElement freeformquestNode = oCustomCBC.Element("freeformquest");
            AnswerCBCHelper(oCustomCBC, freeformquestNode.Value, true);
        }

        /// <summary>
        /// Custom MaxDiff variables get the free-format question's name followed by "_b", "_w" or
        /// "_anchor".
        /// </summary>
        protected virtual void AnswerCustomMXDQuestion(XElement oCustomMXD)
        {
            XElement freeformquestNode = oCustomMXD.Element("freeformquest");
            AnswerMaxDiffHelper(oCustomMXD, freeformquestNode.Value);
        }

        /// <summary>
        /// Free-format question: first answers any custom CBC or MaxDiff field linked to it by
        /// freeformquest. Then it answers each var that has no recorded answer, by var type.
        /// Because the custom fields are answered first, their variables are already in DataAnswers
        /// and the var loop skips them.
        /// </summary>
        protected virtual void AnswerFreeFormatQuestion(XElement oFreeFormQuest)
        {
            XElement questname = oFreeFormQuest.Element("name");
            XElement varsNode = oFreeFormQuest.Element("vars");

            // Find returns the first matching data field on the page, or null when there is none.
            XElement customCBC = Respondent.DataFields.Find(x => IsCustomConjoint(x, "customcbc", questname.Value));
            if (customCBC != null)
            {
                AnswerCustomCBCQuestion(customCBC);
            }
            XElement customMXD = Respondent.DataFields.Find(x => IsCustomConjoint(x, "custommaxdiff", questname.Value));
            if (customMXD != null)
            {
                AnswerCustomMXDQuestion(customMXD);
            }
            
            // Vars already in DataAnswers are skipped. This covers custom conjoint variables and,
            // after a restart, vars answered in the earlier pass.
            foreach (
                XElement oVar in varsNode.Elements("var").Where(x => !Respondent.DataAnswers.ContainsKey(x.Element("name").Value)))
            {
                XElement oName = oVar.Element("name");
                XElement oType = oVar.Element("type");
                switch (oType.Value)
                {
                    case "RadioVar":
                        AnswerFreeFormatRadioCombo(oVar, ClickRadioCheckBox);
                        break;

                    case "ComboVar":
                        AnswerFreeFormatRadioCombo(oVar, ChooseComboBox);
                        break;

                    case "NumericVar":
                        // A var not present on the page is skipped after ProcessEvents gives the
                        // subclass a chance to react.
                        if (!Respondent.ElementExistsProperlyInPage(oName.Value))
                        {
                            ProcessEvents();
                            break;
                        }
                        AnswerNumericQuestion(oVar);
                        break;

                    case "CheckVar":
                        // numopts gives the check boxes, named var_1 to var_n. Zero options
                        // throws, since nothing could be selected.
                        int iNumOpts = (int)oVar.Element("numopts");
                        if (iNumOpts == 0)
                        {
                            throw new ResponderErrorException(string.Format("{0} does not have any available options.", oName.Value));
                        }
                        // min defaults to 0 and max to numopts, and max is never allowed above
                        // numopts.
                        int minSelected = oVar.Element("min") != null ? (int)oVar.Element("min") : 0;
                        int maxSelected = oVar.Element("max") != null ? Math.Min((int)oVar.Element("max"), iNumOpts) : iNumOpts;
                        string varName = oName.Value;
                        List<int> oCheckIndices = new List<int>();
                        HashSet<int> oChecks = new HashSet<int>();
                        HashSet<int> oUnchecks = new HashSet<int>();
                        XElement question = XElement.Parse(oVar.ToString());
                        question.Add(new XElement("variable"));
                        // First pass: boxes missing from the page are skipped, defined "1" boxes
                        // are clicked, and defined "0" boxes are recorded without a click.
                        for (int i = 0; i < iNumOpts; i++)
                        {
                            string checkName = varName + "_" + (i + 1);
                            if (!Respondent.ElementExistsProperlyInPage(checkName))
                            {
                                ProcessEvents();
                                continue;
                            }
                            oCheckIndices.Add(i + 1);
                            question.SetElementValue("variable", checkName);
                            bool bIgnore;
                            string strDefinedValue = GetDefinedValue(question, checkName, false, out bIgnore);
                            if (strDefinedValue == "1")
                            {
                                oChecks.Add(i + 1);
                                // The lambda captures this per-iteration copy, so the click uses
                                // this box's number.
                                int index = i;
                                // ReSharper disable AccessToModifiedClosure
                                AnswerQuestion(oVar, checkName, strDefinedValue, (n, v) => ClickRadioCheckBox(n, (index + 1).ToString()));
                                // ReSharper restore AccessToModifiedClosure
                            }
                            else if (strDefinedValue == "0")
                            {
                                oUnchecks.Add(i + 1);
                                // The no-op action records "0" without clicking, so the box stays
                                // as the page has it.
                                AnswerQuestion(oVar, checkName, strDefinedValue, (n, v) => { });
                            }
                        }

                        // Only boxes present on the page are shuffled; the random fill below walks
                        // them in this order.
                        oCheckIndices.Shuffle(Randomizer);
                        // The target is drawn from min(min, present) to min(present, max)
                        // inclusive, less the defined checks. Example: 5 boxes present, min 1, max
                        // 3 and one defined check give Next(1, 4), so 1 to 3, minus 1, so 0 to 2
                        // more clicks.
                        int selectedCount = Randomizer.Next(Math.Min(minSelected, oCheckIndices.Count),
                            Math.Min(oCheckIndices.Count, maxSelected) + 1) -
                                            oChecks.Count;
                        // iNumOpts now counts options not yet decided. It limits the clicks below
                        // and the final uncheck pass.
                        iNumOpts -= oUnchecks.Count;
                        iNumOpts -= oChecks.Count;
                        for (int i = 0; i < oCheckIndices.Count && selectedCount > 0; i++)
                        {
                            // HashSet.Add returns false for a box that is already checked, so a
                            // defined check is never clicked twice.
                            if (!oUnchecks.Contains(oCheckIndices[i]) && oChecks.Add(oCheckIndices[i]))
                            {
                                int index = i;
                                string checkName = varName + "_" + oCheckIndices[i];
                                // The lambda reads oCheckIndices at the captured position, giving
                                // the box number rather than the loop position.
                                AnswerQuestion(oVar, checkName, "1", (n, v) => ClickRadioCheckBox(n, oCheckIndices[index].ToString()));
                                --selectedCount;
                                --iNumOpts;
                            }
                        }
                        // The remaining present boxes are recorded as "0" without a click, up to
                        // the count of options still undecided.
                        for (int i = 0; i < oCheckIndices.Count && iNumOpts > 0; i++)
                        {
                            if (!oChecks.Contains(oCheckIndices[i]) && oUnchecks.Add(oCheckIndices[i]))
                            {
                                string checkName = varName + "_" + oCheckIndices[i];
                                AnswerQuestion(oVar, checkName, "0", (n, v) => { });
                                --iNumOpts;
                            }
                        }
                        break;

                    case "OpenEndVar":
                        if (!Respondent.ElementExistsProperlyInPage(oName.Value))
                        {
                            ProcessEvents();
                            break;
                        }
                        AnswerOpenEndQuestion(oVar);
                        break;

                    // A hidden var is only set when a defined value exists; it never gets a random
                    // value.
                    case "HiddenVar":
                        if (!Respondent.ElementExistsProperlyInPage(oName.Value))
                        {
                            ProcessEvents();
                            break;
                        }
                        string strName = oName.Value;
                        bool bIgnoreHidden;
                        string strDefinedValueAtts = GetDefinedValue(oVar, strName, false, out bIgnoreHidden);
                        if (strDefinedValueAtts != null)
                        {
                            AnswerQuestion(oVar, strName, strDefinedValueAtts, SetValueAttribute);
                        }
                        break;                        
                }
            }
        }

        /// <summary>
        /// Radio or combo var inside a free-format question: may be skipped by ShouldAnswer or
        /// because it is missing from the page. Otherwise it picks a random index or a listed
        /// defined value.
        /// </summary>
        protected virtual void AnswerFreeFormatRadioCombo(XElement oVar, Action<string,string> oAction)
        {
            if (!ShouldAnswer(oVar))
            {
                return;
            }
            XElement oName = oVar.Element("name");
            if (!Respondent.ElementExistsProperlyInPage(oName.Value))
            {
                ProcessEvents();
                return;
            }
            // Both a missing indices element and an empty list throw, because a random pick needs
            // at least one index.
            if (oVar.Element("indices") == null)
            {
                throw new ResponderErrorException(string.Format("{0} does not have any available options.", oName.Value));
            }
            string[] indices = oVar.Element("indices").Elements("index").Select(x => x.Value).ToArray();
            if (indices.Length == 0)
            {
                throw new ResponderErrorException(string.Format("{0} does not have any available options.", oName.Value));
            }
            string strUserAnswer = indices[Randomizer.Next(indices.Length)];
            // The required element is cast to bool, and its negation lets a defined ignore result
            // skip an optional var.
            AnswerQuestionVariableDistinctValues(oVar, oName.Value, strUserAnswer, !(bool)oVar.Element("required"),
                                                 indices, oAction);
        }

        /// <summary>
        /// True when the field has the given type and its freeformquest names the given free-format
        /// question.
        /// </summary>
        protected virtual bool IsCustomConjoint(XElement x, string strConjointType, string strQuestName)
        {
            XElement typeNode = x.Element("type");
            XElement freeformquestNode = x.Element("freeformquest");
            return typeNode.Value == strConjointType && freeformquestNode != null && freeformquestNode.Value == strQuestName;
        }

        /// <summary>
        /// A grid's vars are answered in document order, each by the method for its type. Types not
        /// listed here are skipped.
        /// </summary>
        protected virtual void AnswerGridQuestion(XElement oGridQuest)
        {
            XElement varsNode = oGridQuest.Element("vars");

            foreach (XElement oVar in varsNode.Elements("var"))
            {
                switch (oVar.Element("type").Value)
                {
                    case "RadioVar":
                        AnswerGridRadio(oGridQuest, oVar);
                        break;

                    case "ComboVar":
                        AnswerGridCombo(oGridQuest, oVar);
                        break;

                    case "CheckVar":
                        AnswerGridChecks(oGridQuest, oVar);
                        break;

                    case "NumericVar":
                        AnswerGridNumeric(oGridQuest, oVar);
                        break;

                    case "OpenEndVar":
                        AnswerGridOpenEnd(oGridQuest, oVar);
                        break;

                    case "RankVar":
                        AnswerGridRanking(oGridQuest, oVar);
                        break;

                    case "ConsumVar":
                        AnswerGridConstantSum(oGridQuest, oVar);
                        break;
                }
            }
        }

        /// <summary>
        /// Grid radio: one var per row (or column), answered with one of the opposite direction's
        /// indices; the cell name for the click is built from the var name and that index.
        /// </summary>
        protected virtual void AnswerGridRadio(XElement oGridQuest, XElement oVar)
        {
            if (!ShouldAnswer(oVar))
            {
                return;
            }
            // If questdirection is rows, answer a col radio button, else a row radio button
            XElement dirNode = oGridQuest.Element("questdirection");

            // With questdirection "rows", each var is a row and its choices are the column
            // indices; otherwise the reverse.
            XElement rowColNode = oGridQuest.Element(dirNode.Value == "rows" ? "colindices" : "rowindices");
            XElement oName = oVar.Element("name");
            string[] indices = rowColNode.Value.Split(',');
            string strNextIndex = (indices[Randomizer.Next(indices.Length)]);
            string varName = oName.Value;
            
            // The grid click joins name and value. Example: var "q_r1" with value "3" calls
            // ClickRadioCheckBoxGrid("q_r1_3").
            AnswerQuestionVariableDistinctValues(oVar, varName, strNextIndex, !(bool) oVar.Element("required"),
                indices, (n, v) => ClickRadioCheckBoxGrid(n + "_" + v));

            // Other-specify text for both directions is only written when the var ended up with an
            // answer, which is not the case when it was ignored.
            if (Respondent.DataAnswers.ContainsKey(varName))
            {
                AnswerGridOtherSpecifies(oGridQuest, oVar, strNextIndex);
            }
        }

        /// <summary>
        /// Grid combo: each cell gets its own variable from GetGridVarName. Defined values are
        /// applied first, then random cells are filled up to a target count, and other-specify text
        /// follows for each answered cell.
        /// </summary>
        protected virtual void AnswerGridCombo(XElement oGridQuest, XElement oVar)
        {
            string strVarDir = oGridQuest.Element("questdirection").Value;
            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            XElement varIndicesNode = oVar.Element("indices");
            string[] toAnswer = rowColNode.Value.Split(',');
            string[] indices = varIndicesNode.Value.Split(',');
            bool required = (bool)oVar.Element("required");
            // Cells that DefinedValues says to ignore; they count toward the target but are never
            // filled.
            HashSet<string> skippedVars = new HashSet<string>();
            HashSet<string> answeredVars = new HashSet<string>();
            XElement question = XElement.Parse(oVar.ToString());
            question.Add(new XElement("variable"));
            foreach (string strIndexChoice in toAnswer)
            {
                string varValue = GetGridVarName(oVar, strVarDir, strIndexChoice);
                
                question.SetElementValue("variable", varValue);
                bool bIgnore;
                // Ignoring is only possible when the var is not required, because GetDefinedValue
                // masks bIgnore with that flag.
                string strDefinedValue = GetDefinedValue(question, varValue, !required, out bIgnore);
                if (bIgnore)
                {
                    skippedVars.Add(varValue);
                }
                else if (strDefinedValue != null)
                {
                    // A defined value must be one of the var's own indices, otherwise a
                    // ResponderErrorException is raised.
                    if (Array.IndexOf(indices, strDefinedValue) != -1)
                    {
                        answeredVars.Add(varValue);
                        AnswerQuestion(oVar, varValue, strDefinedValue, ChooseComboBox);
                        if (strVarDir == "rows")
                        {
                            AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                        }
                        else
                        {
                            AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                        }
                    }
                    else
                    {
                        throw new ResponderErrorException("Expected " + string.Join(",", indices) + " for " + varValue + " but found: " + strDefinedValue);
                    }
                }
            }

            // A required var fills every cell; otherwise the count is drawn from 0 to the cell
            // count. Example: 4 cells, optional, draw 3, with one defined and one ignored cell,
            // leaves 1 random cell.
            int numSelections = oVar.Element("required") != null && (bool)oVar.Element("required") ? toAnswer.Length : Randomizer.Next(toAnswer.Length + 1);
            numSelections -= answeredVars.Count;
            numSelections -= skippedVars.Count;
            // The shuffle reorders toAnswer in place, so the random cells are spread across the
            // grid.
            toAnswer.Shuffle(Randomizer);
            for (int i = 0; i < toAnswer.Length && numSelections > 0; i++)
            {
                string strIndexChoice = toAnswer[i];
                string varValue = GetGridVarName(oVar, strVarDir, strIndexChoice);
                // Add returns false for cells already answered by a defined value, so those cells
                // are not overwritten.
                if (!skippedVars.Contains(varValue) && answeredVars.Add(varValue))
                {
                    numSelections--;
                    AnswerQuestion(oVar, varValue, indices[Randomizer.Next(indices.Length)], ChooseComboBox);
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                    }
                }
            }
            // Other-specify for the var's own row or column is written once, only if some cell was
            // answered. The empty index is not used there, because the same-direction lookup
            // matches on the var name.
            if (answeredVars.Count > 0)
            {
                if (strVarDir == "rows")
                {
                    AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
                }
                else
                {
                    AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
                }
            }
        }

        /// <summary>
        /// Grid check boxes: defined "1"/"0" cells are read first. Then exclusive options are
        /// enforced or random checks are added up to a drawn count. Every cell is then recorded,
        /// with clicks only for checked cells.
        /// </summary>
        protected virtual void AnswerGridChecks(XElement oGridQuest, XElement oVar)
        {
            string strVarDir = oGridQuest.Element("questdirection").Value;
            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            XElement exclusiveIndicesNode = oVar.Element("exclusiveindices");
            XElement minNode = oVar.Element("min");
            XElement maxNode = oVar.Element("max");
            string[] toAnswer = rowColNode.Value.Split(',');
            // RemoveEmptyEntries makes an empty exclusiveindices element produce no exclusive
            // values.
            HashSet<string> exclusiveValues =
                new HashSet<string>(exclusiveIndicesNode.Value.Split(new[] {','},
                    StringSplitOptions.RemoveEmptyEntries));
            // An empty min means 0 and an empty max means every cell; max is also capped at the
            // cell count.
            int min = minNode.Value != "" ? (int)minNode : 0;
            int max = maxNode.Value != "" ? Math.Min((int)maxNode, toAnswer.Length) : toAnswer.Length;
            HashSet<int> stillCheck = new HashSet<int>();
            HashSet<int> stillUncheck = new HashSet<int>();
            HashSet<int> exclusiveChecks = new HashSet<int>();
            // The target count is drawn before the defined values are read; the fill loop below
            // subtracts them.
            int selectionCount = Randomizer.Next(min, max + 1);
            XElement question = XElement.Parse(oVar.ToString());
            question.Add(new XElement("variable"));
            for (int i = 0; i < toAnswer.Length; i++)
            {
                bool bIgnore;
                string varValue = GetGridVarName(oVar, strVarDir, toAnswer[i]);
                question.SetElementValue("variable", varValue);
                // false is passed as notRequired, so an ignore result is always masked and check
                // cells are never skipped.
                string strDefinedValue = GetDefinedValue(question, varValue, false, out bIgnore);
                if (strDefinedValue == "1")
                {
                    stillCheck.Add(i);
                    if (exclusiveValues.Contains(toAnswer[i]))
                    {
                        exclusiveChecks.Add(i);
                    }
                }
                else if (strDefinedValue == "0")
                {
                    stillUncheck.Add(i);
                }
                else
                {
                    if (strDefinedValue != null)
                    {
                        throw new ResponderErrorException("Invalid value for " + varValue + ": " + strDefinedValue);
                    }
                }
            }

            bool bAlreadyAnswered = false;
            // Exclusive rule: if several exclusive cells are checked, one of them is kept at
            // random as the only check; a single exclusive check becomes the only check. In both
            // cases no random checks are added.
            if (exclusiveChecks.Count > 1)
            {
                stillCheck.Clear();
                stillCheck.Add(exclusiveChecks.ToArray()[Randomizer.Next(exclusiveChecks.Count)]);
                bAlreadyAnswered = true;
            }
            else if (exclusiveChecks.Count > 0)
            {
                stillCheck = exclusiveChecks;
                bAlreadyAnswered = true;
            }

            if (bAlreadyAnswered == false)
            {
                // The counter starts at the number of defined checks plus unchecks, so both count
                // toward the target. Example: target 3 with one defined check and one defined
                // uncheck adds one random check.
                for (int i = stillCheck.Count + stillUncheck.Count; i < selectionCount && stillCheck.Count < toAnswer.Length; i++)
                {
                    int selectIndex = Randomizer.Next(toAnswer.Length);
                    // Redraws until the cell is neither a defined uncheck nor already checked; Add
                    // inserts the cell as a side effect.
                    while (stillUncheck.Contains(selectIndex) || !stillCheck.Add(selectIndex))
                    {
                        selectIndex = Randomizer.Next(toAnswer.Length);
                    }
                    if (exclusiveValues.Contains(toAnswer[selectIndex]))
                    {
                        exclusiveChecks.Add(selectIndex);
                    }
                }
                // The exclusive rule is applied again, because a random pick may have landed on an
                // exclusive cell.
                if (exclusiveChecks.Count > 1)
                {
                    stillCheck.Clear();
                    stillCheck.Add(exclusiveChecks.ToArray()[Randomizer.Next(exclusiveChecks.Count)]);
                }
                else if (exclusiveChecks.Count > 0)
                {
                    stillCheck = exclusiveChecks;
                }
            }
            // Every cell gets a recorded answer: "1" with a grid click, or "0" with no action.
            for (int i = 0; i < toAnswer.Length; i++)
            {
                string varValue = GetGridVarName(oVar, strVarDir, toAnswer[i]);
                if (stillCheck.Contains(i))
                {
                    // The cell name alone identifies the check box, so the grid action ignores the
                    // value.
                    AnswerQuestion(oVar, varValue, "1", (n, v) => ClickRadioCheckBoxGrid(n));
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, toAnswer[i]);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, toAnswer[i]);
                    }
                }
                else
                {
                    AnswerQuestion(oVar, varValue, "0", (n, v) => { });
                }
            }
            // The own-direction other-specify is attempted even when no cell was checked.
            if (strVarDir == "rows")
            {
                AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
            }
            else
            {
                AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
            }
        }

        /// <summary>
        /// Grid numeric: defined cells first, then a random subset of the remaining cells up to the
        /// target count. Each filled cell gets either the N/A value or a random number within min
        /// and max, then its other-specify text.
        /// </summary>
        protected virtual void AnswerGridNumeric(XElement oGridQuest, XElement oVar)
        {
            string strVarDir = oGridQuest.Element("questdirection").Value;
            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            string[] oIndices = rowColNode.Value.Split(',');
            bool required = (bool)oVar.Element("required");
            // A required var fills all cells; otherwise 0 to all of them.
            int count = required ? oIndices.Length : Randomizer.Next(oIndices.Length + 1);
            // Cells that DefinedValues said to ignore; they count toward the target but stay
            // empty.
            HashSet<string> oPreAnswered = new HashSet<string>();
            HashSet<string> oAnsweredGrid = new HashSet<string>();
            XElement question = XElement.Parse(oVar.ToString());
            question.Add(new XElement("variable"));
            foreach (string strIndex in oIndices)
            {
                string varValue = GetGridVarName(oVar, strVarDir, strIndex);
                question.SetElementValue("variable", varValue);
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, varValue, !required, out bIgnore);
                if (bIgnore)
                {
                    oPreAnswered.Add(varValue);
                }
                else if (strDefinedValue != null)
                {
                    oAnsweredGrid.Add(varValue);
                    AnswerQuestion(oVar, varValue, strDefinedValue, SetValueAttribute);
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndex);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndex);
                    }
                }
            }

            count -= oAnsweredGrid.Count;
            count -= oPreAnswered.Count;

            // The shuffle reorders oIndices in place, so oIndices[i] below is the shuffled index.
            oIndices.Shuffle(Randomizer);
            for (int i = 0; i < oIndices.Length && count > 0; ++i)
            {
                string strIndex = oIndices[i];
                string varValue = GetGridVarName(oVar, strVarDir, strIndex);
                Respondent.ReportingInfo["name"] = varValue;
                if (!oPreAnswered.Contains(varValue) && oAnsweredGrid.Add(varValue))
                {
                    Respondent.ReportingInfo["field"] = "N/A Value";
                    // check if this numeric selection should be an not applicable.
                    XElement oNaNode = oVar.Element("na");
                    // Next(101) is 0 to 100, so N/A is chosen when the draw exceeds AnswerRate.
                    // Example: AnswerRate 90 gives N/A on draws 91 to 100, 10 in 101.
                    if (oNaNode != null && Randomizer.Next(101) > AnswerRate)
                    {
                        Respondent.ReportingInfo["message"] = "An invalid value was found for N/A Value.  Expected a number but the following value was returned '" +
                            oNaNode.Value + "'";
                        AnswerQuestion(oVar, varValue, oNaNode.Value, SetValueAttribute);
                    }
                    else
                    {
                        // Otherwise enter in a random value
                        if ((bool)oVar.Element("decimal"))
                        {
                            Respondent.ReportingInfo["field"] = "Minimum Value";
                            Respondent.ReportingInfo["message"] = "An invalid value was found for Minimum Value.  Expected a number but the following value was returned '" +
                                oVar.Element("min").Value + "'";
                            double min = (double)oVar.Element("min");
                            Respondent.ReportingInfo["field"] = "Maximum Value";
                            Respondent.ReportingInfo["message"] = "An invalid value was found for Maximum Value.  Expected a number but the following value was returned '" +
                                oVar.Element("max").Value + "'";
                            double max = (double)oVar.Element("max");
                            // The integer part comes from Next(floor(min), floor(max)), whose
                            // upper bound is exclusive. An offset in [0, 2) is added and the
                            // result is capped at max, then formatted with up to two decimals.
                            // Example: min 1, max 4, draw 2, offset 1.35 gives "3.35"; draw 3,
                            // offset 1.8 gives "4".
                            int iMin = Convert.ToInt32(Math.Floor(min));
                            int iMax = Convert.ToInt32(Math.Floor(max));
                            double offset = Randomizer.NextDouble() + Randomizer.NextDouble();
                            AnswerQuestion(oVar, varValue, Math.Min(Randomizer.Next(iMin, iMax) + offset, max).ToString("0.##", FormatProvider), SetValueAttribute);
                        }
                        else
                        {
                            Respondent.ReportingInfo["name"] = varValue;
                            Respondent.ReportingInfo["field"] = "Minimum Value";
                            Respondent.ReportingInfo["message"] = "An invalid value was found for Minimum Value.  Expected a number but the following value was returned '" +
                                oVar.Element("min").Value + "'";
                            int min = (int)oVar.Element("min");
                            Respondent.ReportingInfo["field"] = "Maximum Value";
                            Respondent.ReportingInfo["message"] = "An invalid value was found for Maximum Value.  Expected a number but the following value was returned '" +
                                oVar.Element("max").Value + "'";
                            int max = (int)oVar.Element("max");
                            // The integer range includes max, hence max + 1.
                            AnswerQuestion(oVar, varValue, Randomizer.Next(min, max + 1).ToString(),
                                SetValueAttribute);
                        }
                    }
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, oIndices[i]);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, oIndices[i]);
                    }
                }
            }
            // The var's own-direction other-specify is written only when at least one cell has an
            // answer.
            if (oAnsweredGrid.Count > 0)
            {
                if (strVarDir == "rows")
                {
                    AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
                }
                else
                {
                    AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
                }
            }
        }

        /// <summary>
        /// Grid open-end: each cell in random order gets lorem ipsum text of random length.
        /// Optional cells may be skipped, and answered cells get other-specify text.
        /// </summary>
        protected virtual void AnswerGridOpenEnd(XElement oGridQuest, XElement oVar)
        {
            string strVarDir = oGridQuest.Element("questdirection").Value;
            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            string[] toAnswer = rowColNode.Value.Split(',');
            // The shuffle only changes the order in which cells are answered, which in turn
            // changes the random draws each cell gets.
            toAnswer.Shuffle(Randomizer);
            XElement question = XElement.Parse(oVar.ToString());
            question.Add(new XElement("variable"));
            foreach (string strIndexChoice in toAnswer)
            {
                string varValue = GetGridVarName(oVar, strVarDir, strIndexChoice);
                int iMinLen = (int)oVar.Element("min");
                // Only optional cells (min 0) can be skipped, with about (100 - AnswerRate) in
                // 101 odds.
                if (iMinLen == 0 && Randomizer.Next(101) > AnswerRate)
                {
                    continue;
                }
                int iMaxLen = (int)oVar.Element("max");
                // The upper bound is inclusive here, and Next throws when min is greater than
                // max. A zero length is redrawn unless max is 0.
                int iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                while (iLen == 0 && iMaxLen > 0)
                {
                    iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                }
                string strValue = GetLoremIpsum(iLen);
                question.SetElementValue("variable", varValue);
                // The always-true predicate accepts any defined text. Optional cells also pass
                // notRequired, so a defined ignore leaves them empty.
                TryAnswerQuestion(question, varValue, strValue, SetValueAttribute, s => true, iMinLen == 0);
                // TryAnswerQuestion may have skipped the cell, so other-specify text follows only
                // when an answer is recorded.
                if (Respondent.DataAnswers.ContainsKey(varValue))
                {
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndexChoice);
                    }
                }
            }
            // The own-direction other-specify is attempted after all cells, whether or not any
            // were filled.
            if (strVarDir == "rows")
            {
                AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
            }
            else
            {
                AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
            }
        }

        /// <summary>
        /// Grid constant sum: reuses AnswerConstantSumHelper with grid cell names. Other-specify
        /// for each cell goes to the opposite direction, and the own-direction other-specify is
        /// written before the amounts.
        /// </summary>
        protected virtual void AnswerGridConstantSum(XElement oGridQuest, XElement oVar)
        {
            if (!ShouldAnswer(oVar))
            {
                return;
            }
            XElement dirNode = oGridQuest.Element("questdirection");
            string strVarDir = dirNode.Value;
            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            string[] oIndices = rowColNode.Value.Split(',');

            // The name delegate turns each index into the cell's variable name, for example "q_r2"
            // with "3" into "q_r2_c3" when rows.
            Func<string, string> oGetName = (s) => GetGridVarName(oVar, strVarDir, s);
            Action<string> oOtherSpecify;
            if (strVarDir == "rows")
            {
                oOtherSpecify = s => AnswerGridColOtherSpecifies(oGridQuest, oVar, s);
                AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
            }
            else
            {
                oOtherSpecify = s => AnswerGridRowOtherSpecifies(oGridQuest, oVar, s);
                AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
            }
            XElement oConsumNode = oVar.Element("consum");
            // The var's consum element is the total to split across the cells.
            AnswerConstantSumHelper(oVar, oIndices, oConsumNode.Value, oGetName, oOtherSpecify);
        }

        /// <summary>
        /// Grid ranking: ranks run from 1 to the cell count. Defined ranks reserve their numbers,
        /// then a random subset of the other cells takes the lowest free ranks in shuffled order.
        /// </summary>
        protected virtual void AnswerGridRanking(XElement oGridQuest, XElement oVar)
        {
            if (!ShouldAnswer(oVar))
            {
                return;
            }
            string strVarDir = oGridQuest.Element("questdirection").Value;

            XElement rowColNode = oGridQuest.Element(strVarDir == "rows" ? "colindices" : "rowindices");
            string[] indices = rowColNode.Value.Split(',');
            // -1 marks a missing bound; a random count is drawn only when both min and max exist,
            // otherwise every cell is ranked.
            int min = oVar.Element("min") != null ? (int)oVar.Element("min") : -1;
            int max = oVar.Element("max") != null ? (int)oVar.Element("max") : -1;
            bool required = (bool)oVar.Element("required");
            HashSet<string> preAnswered = new HashSet<string>();
            HashSet<string> oVarAnswered = new HashSet<string>();
            HashSet<int> oAnsweredIndices = new HashSet<int>();
            XElement question = XElement.Parse(oVar.ToString());
            question.Add(new XElement("variable"));
            foreach (string strIndex in indices)
            {
                question.SetElementValue("variable", GetGridVarName(oVar, strVarDir, strIndex));
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, GetGridVarName(oVar, strVarDir, strIndex), !required, out bIgnore);
                // An ignored cell is counted as already handled and is never ranked.
                if (bIgnore)
                {
                    preAnswered.Add(strIndex);
                }
                else if (strDefinedValue != null)
                {
                    oVarAnswered.Add(strIndex);
                    int iRank;
                    if (!int.TryParse(strDefinedValue, out iRank))
                    {
                        throw new ResponderErrorException("Expected a whole number for " + GetGridVarName(oVar, strVarDir, strIndex) + " but found: " + strDefinedValue);
                    }
                    // Ranks are stored 0-based, so defined rank 3 reserves slot 2.
                    oAnsweredIndices.Add(iRank - 1);
                    AnswerQuestion(oVar, GetGridVarName(oVar, strVarDir, strIndex), strDefinedValue, SetValueAttribute);
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndex);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndex);
                    }
                }
            }

            int iNumSelected = indices.Length;
            if (min != -1 && max != -1)
            {
                iNumSelected = Randomizer.Next(min, max + 1);
            }
            // Defined and ignored cells both count toward the target.
            iNumSelected -= preAnswered.Count;
            iNumSelected -= oVarAnswered.Count;

            // The shuffle decides which unranked cells receive ranks and in what order.
            indices.Shuffle(Randomizer);
            for (int i = 0; i < indices.Length && iNumSelected > 0; ++i)
            {
                string varValue = GetGridVarName(oVar, strVarDir, indices[i]);
                if (!preAnswered.Contains(indices[i]) && oVarAnswered.Add(indices[i]))
                {
                    int j = 0;
                    // Finds the lowest free rank: Add succeeds on the first unused j. Example:
                    // defined ranks 1 and 3 reserve {0, 2}; the first random cell gets rank 2, the
                    // next gets rank 4.
                    for (; !oAnsweredIndices.Add(j) && j < indices.Length; j++) { }
                    // If no rank within 1 to the cell count is free, ranking stops.
                    if (indices.Length == j)
                    {
                        break;
                    }
                    AnswerQuestion(oVar, varValue, (j + 1).ToString(), SetValueAttribute);
                    if (strVarDir == "rows")
                    {
                        AnswerGridColOtherSpecifies(oGridQuest, oVar, indices[i]);
                    }
                    else
                    {
                        AnswerGridRowOtherSpecifies(oGridQuest, oVar, indices[i]);
                    }
                    --iNumSelected;
                }
            }
            // The own-direction other-specify is only written when some cell was ranked.
            if (oVarAnswered.Count > 0)
            {
                if (strVarDir == "rows")
                {
                    AnswerGridRowOtherSpecifies(oGridQuest, oVar, "");
                }
                else
                {
                    AnswerGridColOtherSpecifies(oGridQuest, oVar, "");
                }
            }
        }

        /// <summary>
        /// Writes other-specify text for the given index in both directions. Each direction is only
        /// written when the grid defines it.
        /// </summary>
        protected virtual void AnswerGridOtherSpecifies(XElement oGridQuest, XElement oVar, string strIndex)
        {
            AnswerGridRowOtherSpecifies(oGridQuest, oVar, strIndex);
            AnswerGridColOtherSpecifies(oGridQuest, oVar, strIndex);
        }

        /// <summary>
        /// Row other-specify: options come from rowotherindices, and cells are recognised by "_r"
        /// followed by the index.
        /// </summary>
        protected virtual void AnswerGridRowOtherSpecifies(XElement oGridQuest, XElement oVar, string strIndex)
        {
            AnswerGridDirOtherSpecifies(oGridQuest, oVar, strIndex, "rowotherindices", "rows", "_r");
        }

        /// <summary>
        /// Column other-specify: options come from colotherindices, and cells are recognised by
        /// "_c" followed by the index.
        /// </summary>
        protected virtual void AnswerGridColOtherSpecifies(XElement oGridQuest, XElement oVar, string strIndex)
        {
            AnswerGridDirOtherSpecifies(oGridQuest, oVar, strIndex, "colotherindices", "cols", "_c");
        }

        /// <summary>
        /// Writes lorem ipsum other-specify text for one grid direction, unless its key already has
        /// an answer. Optional entries may be skipped with the same odds as open-ends.
        /// </summary>
        protected virtual void AnswerGridDirOtherSpecifies(XElement oGridQuest, XElement oVar, string strIndex, string strDirKey, string strDirstring, string strDirSuffix)
        {
            string strVarDir = oGridQuest.Element("questdirection").Value;
            // Grids without other-specify data for this direction do nothing.
            XElement rowOtherSpecifyNode = oGridQuest.Element(strDirKey);
            if (rowOtherSpecifyNode != null)
            {
                XElement oName = oVar.Element("name");
                XElement oOtherSpecifyNode;
                string strKey;
                // When the var runs in this direction, the option belongs to the var's own row or
                // column. It is found by the suffix and index inside the var name (for example
                // "_r3" in "q_r3"), and the key becomes "q_r3_other".
                if (strVarDir == strDirstring)
                {
                    oOtherSpecifyNode = rowOtherSpecifyNode.Elements("otherspecify")
                        .FirstOrDefault(x =>
                        {
                            XElement oIndex = x.Element("index");
                            return oName.Value.IndexOf(strDirSuffix + oIndex.Value, StringComparison.Ordinal) != -1;
                        });
                    strKey = oName.Value + "_other";
                }
                else
                {
                    // Otherwise the option belongs to the cell's index in the other direction, and
                    // the key joins the var name, suffix and index, for example "q_r2_c4_other".
                    oOtherSpecifyNode = rowOtherSpecifyNode.Elements("otherspecify")
                        .FirstOrDefault(x => x.Element("index").Value == strIndex);
                    strKey = oName.Value + strDirSuffix + strIndex + "_other"; ;
                }
                // An existing answer under the key stops a second write, so calling this once per
                // cell and again for the whole var is harmless.
                if (oOtherSpecifyNode != null && !Respondent.DataAnswers.ContainsKey(strKey))
                {
                    int iMaxLen = (int)oOtherSpecifyNode.Element("max");
                    int iMinLen = (int)oOtherSpecifyNode.Element("min");
                    // Entries with min 0 are optional and are skipped when the 0 to 100 draw
                    // exceeds AnswerRate.
                    if (iMinLen == 0 && Randomizer.Next(101) > AnswerRate)
                    {
                        return;
                    }
                    // Length is drawn inclusively; a zero draw is repeated while max is positive,
                    // so non-empty text results.
                    int iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                    while (iLen == 0 && iMaxLen > 0)
                    {
                        iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                    }
                    string strValue = GetLoremIpsum(iLen);
                    // The copy carries a variable element with the key, so DefinedValues can match
                    // a defined value for this other-specify.
                    XElement question = XElement.Parse(oVar.ToString());
                    question.Add(new XElement("variable", strKey));
                    TryAnswerQuestion(question, strKey, strValue, SetValueAttribute, s => true);
                }
            }
        }

        /// <summary>
        /// A standard MaxDiff question uses its own name for the _b, _w and _anchor variables.
        /// </summary>
        protected virtual void AnswerMaxDiffQuestion(XElement oMaxDiffQuest)
        {
            XElement oName = oMaxDiffQuest.Element("name");
            AnswerMaxDiffHelper(oMaxDiffQuest, oName.Value);
        }

        /// <summary>
        /// Numeric question: may be skipped by ShouldAnswer. May then record the N/A value, or a
        /// random number within min and max, unless a defined value overrides it.
        /// </summary>
        protected virtual void AnswerNumericQuestion(XElement oNumQuest)
        {
            if (!ShouldAnswer(oNumQuest))
            {
                return;
            }
            XElement oName = oNumQuest.Element("name");
            XElement oNa = oNumQuest.Element("na");
            string strName = oName.Value;
            bool bRequired = (bool)oNumQuest.Element("required");
            // N/A only applies when the question has an na element. Example: AnswerRate 95 gives
            // N/A on draws 96 to 100.
            if (oNa != null && Randomizer.Next(101) > AnswerRate)
            {
                // Passing !bRequired lets a defined ignore result skip only optional questions.
                TryAnswerQuestion(oNumQuest, strName, oNa.Value, SetValueAttribute, s => true, !bRequired);
                return;
            }
            string strValue;
            if ((bool)oNumQuest.Element("decimal"))
            {
                double dMin = (double)oNumQuest.Element("min");
                double dMax = (double)oNumQuest.Element("max");
                int iMin = Convert.ToInt32(Math.Floor(dMin));
                int iMax = Convert.ToInt32(Math.Floor(dMax));
                double dOffset = Randomizer.NextDouble() + Randomizer.NextDouble();
                // Same decimal rule as the grid: integer part from Next(floor(min), floor(max)),
                // plus an offset in [0, 2), capped at max and formatted with up to two decimals.
                strValue = Math.Min(Randomizer.Next(iMin, iMax) + dOffset, dMax).ToString("0.##", FormatProvider);
            }
            else
            {
                int iMin = (int)oNumQuest.Element("min");
                int iMax = (int)oNumQuest.Element("max");
                // Integer answers include max, hence iMax + 1.
                strValue = Randomizer.Next(iMin, iMax + 1).ToString();
            }
            
            // The always-true predicate means any defined value replaces the random number without
            // checks.
            TryAnswerQuestion(oNumQuest, strName, strValue, SetValueAttribute, s => true, !bRequired);
        }

        /// <summary>
        /// Writes lorem ipsum other-specify text for one option index, if the question lists that
        /// index under otherindices. The key is name_index_other.
        /// </summary>
        protected virtual void AnswerOtherSpecify(XElement oQuest, string strIndex)
        {
            XElement oOtherSpecifyNode = oQuest.Element("otherindices");
            if (oOtherSpecifyNode != null)
            {
                XElement otherspecify =
                    oOtherSpecifyNode.Elements("otherspecify")
                        .FirstOrDefault(x => x.Element("index").Value == strIndex);
                if (otherspecify != null)
                {
                    int iMaxLen = (int)otherspecify.Element("max");
                    int iMinLen = (int)otherspecify.Element("min");
                    if (iMinLen == 0 && Randomizer.Next(101) > AnswerRate)
                    {
                        return;
                    }
                    int iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                    while (iLen == 0 && iMaxLen > 0)
                    {
                        iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
                    }
                    string strValue = GetLoremIpsum(iLen);
                    XElement oName = oQuest.Element("name");
                    var strKey = oName.Value + "_" + strIndex + "_other";
                    // The copy gets a variable element with the key, so DefinedValues can target
                    // this text specifically.
                    XElement question = XElement.Parse(oQuest.ToString());
                    question.Add(new XElement("variable", strKey));
                    TryAnswerQuestion(question, strKey, strValue, SetValueAttribute, s => true);
                }
            }
        }

        /// <summary>
        /// Single open-end question: lorem ipsum text with an inclusive length between min and max.
        /// An optional question (min 0) is skipped with about (100 - AnswerRate) in 101 odds.
        /// </summary>
        protected virtual void AnswerOpenEndQuestion(XElement oOeQuest)
        {
            int iMinLen = (int)oOeQuest.Element("min");
            if (iMinLen == 0 && Randomizer.Next(101) > AnswerRate)
            {
                return;
            }
            int iMaxLen = (int)oOeQuest.Element("max");
            int iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
            // With min 0 and max positive a drawn 0 is redrawn, so the text is at least one
            // character long; with max 0 the answer is an empty string.
            while (iLen == 0 && iMaxLen > 0)
            {
                iLen = Randomizer.Next(iMinLen, iMaxLen + 1);
            }
            string strValue = GetLoremIpsum(iLen);
            XElement oName = oOeQuest.Element("name");
            // Passing iMinLen == 0 as notRequired lets a defined ignore skip only optional
            // open-ends.
            TryAnswerQuestion(oOeQuest, oName.Value, strValue, SetValueAttribute, s => true, iMinLen == 0);
        }

        /// <summary>
        /// Ranking question: defined ranks are applied first and reserve their numbers. Then
        /// shuffled unranked items take the lowest free ranks until the target count is reached,
        /// and each ranked item gets its other-specify text.
        /// </summary>
        protected virtual void AnswerRankingQuestion(XElement oRankQuest)
        {
            if (!ShouldAnswer(oRankQuest))
            {
                return;
            }
            XElement oIndices = oRankQuest.Element("indices");
            XElement oName = oRankQuest.Element("name");
            XElement oNumRanks = oRankQuest.Element("numranks");
            XElement oSubType = oRankQuest.Element("subtype");
            string[] oIndicesValue = oIndices.Value.Split(',');
            // numranks is the default number of ranks, replaced by a random count when both min
            // and max are present.
            int iNumSelections = (int)oNumRanks;
            string strName = oName.Value;
            int min = oRankQuest.Element("min") != null ? (int)oRankQuest.Element("min") : -1;
            int max = oRankQuest.Element("max") != null ? (int)oRankQuest.Element("max") : -1;
            bool required = (bool)oRankQuest.Element("required");
            Action<string, string> oGetAction;

            // Combo rankings choose the rank from a drop-down; any other subtype writes it as a
            // value.
            if (oSubType.Value == "combo")
            {
                oGetAction = ChooseComboBox;
            }
            else
            {
                oGetAction = SetValueAttribute;
            }

            HashSet<string> preAnswered = new HashSet<string>();
            HashSet<string> oAnsweredVar = new HashSet<string>();
            HashSet<int> oAnsweredIndices = new HashSet<int>();
            XElement question = XElement.Parse(oRankQuest.ToString());
            question.Add(new XElement("variable"));
            // Defined values are read per item name_index; ignoring is only possible for an
            // optional question.
            foreach (string strIndex in oIndicesValue)
            {
                question.SetElementValue("variable", strName + "_" + strIndex);
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, strName + "_" + strIndex, !required, out bIgnore);
                if (bIgnore)
                {
                    preAnswered.Add(strIndex);
                }
                else if (strDefinedValue != null)
                {
                    oAnsweredVar.Add(strIndex);
                    int iRank;
                    if (!int.TryParse(strDefinedValue, out iRank))
                    {
                        throw new ResponderErrorException("Expected a whole number for " + strName + "_" + strIndex + " but found: " + strDefinedValue);
                    }
                    // Stored 0-based, so the random fill below never reuses a defined rank.
                    oAnsweredIndices.Add(iRank - 1);
                    AnswerQuestion(oRankQuest, strName + "_" + strIndex, strDefinedValue, oGetAction);
                    AnswerOtherSpecify(oRankQuest, strIndex);
                }
            }

            // The items are shuffled before filling, so random ranks go to random items.
            oIndicesValue.Shuffle(Randomizer);
            if (min != -1 && max != -1)
            {
                iNumSelections = Randomizer.Next(min, max + 1);
            }
            iNumSelections -= oAnsweredVar.Count;
            iNumSelections -= preAnswered.Count;
            for (int i = 0; i < oIndicesValue.Length && iNumSelections > 0; ++i)
            {
                if (!preAnswered.Contains(oIndicesValue[i]) && oAnsweredVar.Add(oIndicesValue[i]))
                {
                    int j = 0;
                    // Lowest free rank: the loop stops at the first j that Add accepts. If none is
                    // free within the item count, ranking stops.
                    for (; !oAnsweredIndices.Add(j) && j < oIndicesValue.Length; j++) { }
                    if (oIndicesValue.Length == j)
                    {
                        break;
                    }
                    AnswerQuestion(oRankQuest, strName + "_" + oIndicesValue[i], (j + 1).ToString(), oGetAction);
                    AnswerOtherSpecify(oRankQuest, oIndicesValue[i]);
                    --iNumSelections;
                }
            }
        }

        /// <summary>
        /// Select questions dispatch on a lowercased subtype; an unknown subtype is left
        /// unanswered.
        /// </summary>
        protected virtual void AnswerSelectQuestion(XElement oSelQuest)
        {
            switch (oSelQuest.Element("subtype").Value.ToLower())
            {
                case "radio":
                    AnswerRadioCombo(oSelQuest, true, ClickRadioCheckBox);
                    break;

                case "combo":
                    AnswerRadioCombo(oSelQuest, false, ChooseComboBox);
                    break;

                case "check":
                    AnswerChecks(oSelQuest);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Single-choice radio or combo: may be skipped by ShouldAnswer, otherwise gets a random
        /// index or a listed defined value. Other-specify text is written only when
        /// bHandleOtherSpecify is set.
        /// </summary>
        protected virtual void AnswerRadioCombo(XElement oRadioQuest, bool bHandleOtherSpecify, Action<string,string> oAction)
        {
            if (!ShouldAnswer(oRadioQuest))
            {
                return;
            }
            XElement oIndices = oRadioQuest.Element("indices");
            XElement oName = oRadioQuest.Element("name");
            string[] oIndicesValue = oIndices.Value.Split(',');
            // The random pick is only a default; a defined value listed in indices replaces it.
            string strUserAnswer = oIndicesValue[Randomizer.Next(oIndicesValue.Length)];
            string strName = oName.Value;
            AnswerQuestionVariableDistinctValues(oRadioQuest, 
                strName, 
                strUserAnswer, 
                !(bool) oRadioQuest.Element("required"), 
                oIndicesValue, 
                oAction);
            // The recorded answer is the option index, which AnswerOtherSpecify uses to find that
            // option's other-specify entry.
            if (bHandleOtherSpecify && Respondent.DataAnswers.ContainsKey(strName))
            {
                AnswerOtherSpecify(oRadioQuest, Respondent.DataAnswers[strName]);
            }
        }

        /// <summary>
        /// Multi-select: defined "1"/"0" options are read first. Then the exclusive rule or a
        /// random fill up to a drawn count decides the checks, and every option is recorded, with
        /// clicks only for checked ones.
        /// </summary>
        protected virtual void AnswerChecks(XElement oCheckQuest)
        {
            XElement oIndices = oCheckQuest.Element("indices");
            XElement oMin = oCheckQuest.Element("min");
            XElement oMax = oCheckQuest.Element("max");
            XElement oName = oCheckQuest.Element("name");
            XElement oExclusiveIndicesNode = oCheckQuest.Element("exclusiveindices");
            string[] oIndicesValue = oIndices.Value.Split(',');
            // RemoveEmptyEntries turns an empty exclusiveindices element into an empty set.
            HashSet<string> exclusiveValues =
                new HashSet<string>(oExclusiveIndicesNode.Value.Split(new[] {','},
                    StringSplitOptions.RemoveEmptyEntries));
            // An empty min means 0 and an empty max means every option; max is capped at the
            // option count.
            int iMin = oMin.Value != "" ? (int)oMin : 0;
            int iMax = oMax.Value != "" ? Math.Min((int)oMax, oIndicesValue.Length) : oIndicesValue.Length;
            string strName = oName.Value;
            HashSet<int> oCheckIndices = new HashSet<int>();
            HashSet<int> oUncheckIndices = new HashSet<int>();
            HashSet<int> oExclusiveIndices = new HashSet<int>();
            // The target is drawn inclusively from min to max before defined values are read.
            int iSelectedItems = Randomizer.Next(iMin, iMax + 1);
            XElement question = XElement.Parse(oCheckQuest.ToString());
            question.Add(new XElement("variable"));
            for (int i = 0; i < oIndicesValue.Length; ++i)
            {
                string varName = strName + "_" + oIndicesValue[i];
                question.SetElementValue("variable", varName);
                bool bIgnore;
                string strDefinedValue = GetDefinedValue(question, varName, false, out bIgnore);
                if (strDefinedValue == "1")
                {
                    oCheckIndices.Add(i);
                    if (exclusiveValues.Contains(oIndicesValue[i]))
                    {
                        oExclusiveIndices.Add(i);
                    }
                }
                else if (strDefinedValue == "0")
                {
                    oUncheckIndices.Add(i);
                }
                else
                {
                    if (strDefinedValue != null)
                    {
                        throw new ResponderErrorException("Invalid value for " + varName + ": " + strDefinedValue);
                    }
                }
            }

            bool bAlreadyAnswered = false;
            // Exclusive rule: more than one exclusive checked keeps one at random as the only
            // check, and a single exclusive becomes the only check. Either way, no random checks
            // are added.
            if (oExclusiveIndices.Count > 1)
            {
                oCheckIndices.Clear();
                oCheckIndices.Add(oExclusiveIndices.ToArray()[Randomizer.Next(oExclusiveIndices.Count)]);
                bAlreadyAnswered = true;
            }
            else if (oExclusiveIndices.Count > 0)
            {
                oCheckIndices = oExclusiveIndices;
                bAlreadyAnswered = true;
            }

            if (bAlreadyAnswered == false)
            {
                // The counter starts at the defined check and uncheck count, so both count toward
                // the target. The loop also ends once every option is checked.
                for (int i = oCheckIndices.Count + oUncheckIndices.Count; i < iSelectedItems && oCheckIndices.Count < oIndicesValue.Length; ++i)
                {
                    int iSelectIndex = Randomizer.Next(oIndicesValue.Length);
                    while (oUncheckIndices.Contains(iSelectIndex) || !oCheckIndices.Add(iSelectIndex))
                    {
                        iSelectIndex = Randomizer.Next(oIndicesValue.Length);
                    }
                    if (exclusiveValues.Contains(oIndicesValue[iSelectIndex]))
                    {
                        oExclusiveIndices.Add(iSelectIndex);
                    }
                }
                if (oExclusiveIndices.Count > 1)
                {
                    oCheckIndices.Clear();
                    oCheckIndices.Add(oExclusiveIndices.ToArray()[Randomizer.Next(oExclusiveIndices.Count)]);
                }
                else if (oExclusiveIndices.Count > 0)
                {
                    oCheckIndices = oExclusiveIndices;
                }
            }
            for (int i = 0; i < oIndicesValue.Length; ++i)
            {
                if (oCheckIndices.Contains(i))
                {
                    int index = i;
                    // The click passes the question name and the option value, not the name_index
                    // variable key.
                    AnswerQuestion(oCheckQuest, strName + "_" + oIndicesValue[i], "1", (n, v) => ClickRadioCheckBox(strName, oIndicesValue[index]));
                    AnswerOtherSpecify(oCheckQuest, oIndicesValue[i]);
                }
                else
                {
                    // Unchecked options are recorded as "0" with no page action.
                    AnswerQuestion(oCheckQuest, strName + "_" + oIndicesValue[i], "0", (n, v) => { });
                }
            }
        }

        /// <summary>
        /// Semantic differential: items are shuffled and the first iNumSelection of them each get
        /// one of the options, by slider or radio. A defined value must be one of the options.
        /// </summary>
        protected virtual void AnswerSemanticDiffQuestion(XElement oSemDiffQuest)
        {
            XElement oIndices = oSemDiffQuest.Element("indices");
            XElement oOptions = oSemDiffQuest.Element("options");
            XElement oName = oSemDiffQuest.Element("name");
            XElement oFormat = oSemDiffQuest.Element("subtype");
            string[] oIndicesValue = oIndices.Value.Split(',');
            oIndicesValue.Shuffle(Randomizer);
            string[] oOptionsValue = oOptions.Value.Split(',');
            string strName = oName.Value;
            bool required = (bool)oSemDiffQuest.Element("required");
            // Required answers every item; otherwise a random count from 0 to all items.
            int iNumSelection = required ? oIndicesValue.Length : Randomizer.Next(oIndicesValue.Length + 1);
            Action<string, string> oAction;
            // The slider lambda adds the question element, which MoveSlider needs beyond the name
            // and value.
            if (oFormat.Value == "slider")
            {
                oAction = (n, v) => MoveSlider(n, v, oSemDiffQuest);
            }
            else
            {
                oAction = ClickRadioCheckBox;
            }
            XElement question = XElement.Parse(oSemDiffQuest.ToString());
            question.Add(new XElement("variable"));
            for (int i = 0; i < iNumSelection; ++i)
            {
                question.SetElementValue("variable", strName + "_" + oIndicesValue[i]);
                AnswerQuestionVariableDistinctValues(question, strName + "_" + oIndicesValue[i],
                    oOptionsValue[Randomizer.Next(oOptionsValue.Length)], !required, oOptionsValue, oAction);
            }
        }

        /// <summary>
        /// Radio conjoint: the answer is clicked as a radio value.
        /// </summary>
        protected virtual void AnswerRadioConjointQuestion(XElement oConjointQuest)
        {
            AnswerConjointQuestion(oConjointQuest, ClickRadioCheckBox);
        }

        protected virtual void AnswerTextConjointQuestion(XElement oConjointQuest)
        {
            // Text conjoints write the answer into the field named name_input.
            AnswerConjointQuestion(oConjointQuest, (n, v) => SetValueAttribute(n + "_input", v));
        }

        /// <summary>
        /// Generic conjoint answer within min to max, through AnswerConjointVariableRange, so a
        /// defined value must be a number inside that range.
        /// </summary>
        protected virtual void AnswerConjointQuestion(XElement oConjointQuest, Action<string, string> oAction)
        {
            XElement oName = oConjointQuest.Element("name");
            XElement oMin = oConjointQuest.Element("min");
            XElement oMax = oConjointQuest.Element("max");
            int iMin = (int)oMin;
            int iMax = (int)oMax;
            string strName = oName.Value;
            string strAnswer;
            // min and max both 0 means a fractional answer: NextDouble() in [0, 1), with the range
            // check set to 0 through 1.
            if (iMin == 0 && iMax == 0)
            {
                strAnswer = Randomizer.NextDouble().ToFloatingPointString();
                AnswerConjointVariableRange(oConjointQuest, strName, strAnswer, "0", "1", oAction);
                return;
            }
            // Otherwise an integer from min to max inclusive.
            strAnswer = Randomizer.Next(iMin, iMax + 1).ToString();
            AnswerConjointVariableRange(oConjointQuest, strName, strAnswer, oMin.Value, oMax.Value, oAction);
        }

        /// <summary>
        /// MaxDiff: a best choice among indices, a worst choice that differs from the best (unless
        /// bestonly), and an anchor answer 1 to 3 when dualresponseanchor is set.
        /// </summary>
        protected virtual void AnswerMaxDiffHelper(XElement oMaxDiffQuest, string strName)
        {
            string[] oIndices = oMaxDiffQuest.Element("indices").Value.Split(',');
            XElement question = XElement.Parse(oMaxDiffQuest.ToString());
            question.Add(new XElement("variable", strName + "_b"));
            // The return value is the answer actually recorded, including a defined value mapped
            // to its index, so the worst draw is compared with what was really chosen.
            string strBestAnswer = AnswerConjointVariableDistinctValues(question, 
                strName + "_b", oIndices[Randomizer.Next(oIndices.Length)], oIndices, ClickRadioCheckBox);
            if (!(bool)oMaxDiffQuest.Element("bestonly"))
            {
                string strWorstAnswer = oIndices[Randomizer.Next(oIndices.Length)];
                // The worst index is redrawn until it differs from the best.
                while (strWorstAnswer == strBestAnswer)
                {
                    strWorstAnswer = oIndices[Randomizer.Next(oIndices.Length)];
                }
                question.SetElementValue("variable", strName + "_w");
                AnswerConjointVariableDistinctValues(question,
                     strName + "_w", strWorstAnswer, oIndices, ClickRadioCheckBox);
            }
            if ((bool)oMaxDiffQuest.Element("dualresponseanchor"))
            {
                // Next(1, 4) yields 1, 2 or 3.
                string anchorAnswer = Randomizer.Next(1, 4).ToString();
                question.SetElementValue("variable", strName + "_anchor");
                AnswerConjointVariableDistinctValues(question, strName + "_anchor", anchorAnswer, new string[] { "1", "2", "3" }, ClickRadioCheckBox);
            }
        }

        /// <summary>
        /// Answers a variable with one of oIndices. A defined value is read as a 1-based position,
        /// not as the value itself. Example: indices "4","7","9" with defined "2" records "7".
        /// Out-of-range or non-numeric defined values throw. Returns the recorded answer.
        /// </summary>
        protected virtual string AnswerConjointVariableDistinctValues(XElement oQuest, string strName, string strAnswer, IList<string> oIndices, Action<string, string> oAction)
        {
            bool bIgnore;
            string strDefinedValue = GetDefinedValue(oQuest, strName, false, out bIgnore);
            if (strDefinedValue == null)
            {
                AnswerQuestion(oQuest, strName, strAnswer, oAction);
            }
            else
            {
                int iDefinedValue;
                if (int.TryParse(strDefinedValue, out iDefinedValue))
                {
                    if (1 <= iDefinedValue && iDefinedValue <= oIndices.Count)
                    {
                        strAnswer = oIndices[iDefinedValue - 1];
                        AnswerQuestion(oQuest, strName, strAnswer, oAction);
                    }
                    else
                    {
                        throw new ResponderErrorException("Expected a number between 1 and " + oIndices.Count + " for " + strName + "but found: " + strDefinedValue);
                    }
                }
                else
                {
                    throw new ResponderErrorException("Expected a number for " + strName + " but found: " + strDefinedValue);
                }
            }
            return strAnswer;
        }

        /// <summary>
        /// Answers a variable with a value in the numeric range min to max. A defined value must
        /// parse as a number within both bounds inclusive and is then recorded verbatim. Returns
        /// the recorded answer.
        /// </summary>
        protected virtual string AnswerConjointVariableRange(XElement oQuest, string strName, string strAnswer, string min, string max, Action<string, string> oAction)
        {
            bool bIgnore;
            string strDefinedValue = GetDefinedValue(oQuest, strName, false, out bIgnore);
            if (strDefinedValue == null)
            {
                AnswerQuestion(oQuest, strName, strAnswer, oAction);
            }
            else
            {
                double dDefinedValue;
                double dMin = GlobalMethods.StringToDouble(min);
                double dMax = GlobalMethods.StringToDouble(max);
                if (GlobalMethods.IsDouble(strDefinedValue, out dDefinedValue, false))
                {
                    if (dMin <= dDefinedValue && dDefinedValue <= dMax)
                    {
                        strAnswer = strDefinedValue;
                        AnswerQuestion(oQuest, strName, strAnswer, oAction);
                    }
                    else
                    {
                        throw new ResponderErrorException("Expected a number between " + min + " and " + max + " for " + strName + " but found: " + strDefinedValue);
                    }
                }
                else
                {
                    throw new ResponderErrorException("Expected a number for " + strName + " but found: " + strDefinedValue);
                }
            }
            return strAnswer;
        }

        /// <summary>
        /// CBC answer by subtype: constant sum splits a total across concepts; best-worst picks two
        /// concept numbers; discrete choice clicks one concept. The last two may add a
        /// dual-response none question. Custom questions use free-format variable names.
        /// </summary>
        protected virtual void AnswerCBCHelper(XElement oCBCQuest, string strName, bool bCustom)
        {
            XElement subType = oCBCQuest.Element("subtype");
            // The copy holds the variable element for DefinedValues, so the original field is not
            // modified.
            XElement question = XElement.Parse(oCBCQuest.ToString());
            switch (subType.Value)
            {
                case "constantsum":
                    AnswerCBCConstantSumHelper(oCBCQuest, strName);
                    return;

                case "bestworst":
                    XElement oMin = oCBCQuest.Element("min");
                    XElement oMax = oCBCQuest.Element("max");
                    int iMin = (int)oMin;
                    int iMax = (int)oMax;
                    string strBestPostfix = "_b";
                    string strWorstPostfix = "_w";
                    if (bCustom)
                    {
                        // Custom best-worst variables are named from freeformvars plus "best" and
                        // "worst" instead of name plus "_b" and "_w".
                        strName = oCBCQuest.Element("freeformvars").Value;
                        strBestPostfix = "best";
                        strWorstPostfix = "worst";
                    }
                    question.Add(new XElement("variable", strName + strBestPostfix));
                    // The best answer is an integer from min to max; a defined value within that
                    // range replaces it.
                    string strBest = AnswerConjointVariableRange(question, strName + strBestPostfix,
                        Randomizer.Next(iMin, iMax + 1).ToString(), oMin.Value, oMax.Value, ClickRadioCheckBox);
                    string strWorst = Randomizer.Next(iMin, iMax + 1).ToString();
                    // The worst is redrawn until it differs from the best. When min equals max the
                    // loop is skipped and both answers are equal.
                    while (strWorst == strBest && iMin != iMax)
                    {
                        strWorst = Randomizer.Next(iMin, iMax + 1).ToString();
                    }
                    question.SetElementValue("variable", strName + strWorstPostfix);
                    AnswerConjointVariableRange(question, strName + strWorstPostfix, strWorst, oMin.Value, oMax.Value, ClickRadioCheckBox);
                    // The dual-response none answer is "1" or "2", from Next(1, 3).
                    if ((bool)oCBCQuest.Element("dualresponsenone"))
                    {
                        question.SetElementValue("variable", strName + "_none");
                        string strNone = Randomizer.Next(1, 3).ToString();
                        AnswerConjointVariableDistinctValues(question, strName + "_none", strNone, new string[] { "1", "2" }, ClickRadioCheckBox);
                    }
                    break;

                case "discretechoice":
                    // Custom discrete-choice answers come from the free-format vars, so only the
                    // none question is answered here.
                    if (!bCustom)
                    {
                        AnswerRadioConjointQuestion(oCBCQuest);
                    }
                    if ((bool)oCBCQuest.Element("dualresponsenone"))
                    {
                        question.Add(new XElement("variable", strName + "_none"));
                        string strNone = Randomizer.Next(1, 3).ToString();
                        AnswerConjointVariableDistinctValues(question, strName + "_none", strNone, new string[] { "1", "2" }, ClickRadioCheckBox);
                    }
                    break;
            }
        }

        /// <summary>
        /// CBC constant sum: builds concept numbers from min to max, draws a total near consum, and
        /// splits it over name_concept variables, with no other-specify.
        /// </summary>
        protected virtual void AnswerCBCConstantSumHelper(XElement oCBCQuest, string strName)
        {
            XElement oConstantSum = oCBCQuest.Element("constantsum");
            XElement oDecimal = oConstantSum.Element("decimal");
            int iMin = (int)oCBCQuest.Element("min");
            int iMax = (int)oCBCQuest.Element("max");
            // Concept numbers are written as strings starting at min. Example: min 1, max 3 gives
            // "1","2","3".
            string[] oIndicesValue = new string[iMax];
            for (int i = iMin, j = 0; i <= iMax; ++i, ++j)
            {
                oIndicesValue[j] = i.ToString();
            }
            oIndicesValue.Shuffle(Randomizer);
            string strTotal;
            if ((bool)oDecimal)
            {
                double dTotal = (double)oConstantSum.Element("consum");
                // The total is drawn between consum minus the constantsum min and consum plus its
                // max, inclusive. Example: consum 100, min 5, max 5 gives 95 to 105.
                dTotal = Randomizer.Next((int)(dTotal - (double)oConstantSum.Element("min")),
                    (int)(dTotal + (double)oConstantSum.Element("max") + 1));
                strTotal = dTotal.ToFloatingPointString();
            }
            else
            {
                int iTotal = (int)oConstantSum.Element("consum");
                iTotal = Randomizer.Next(iTotal - (int)oConstantSum.Element("min"),
                    iTotal + (int)oConstantSum.Element("max") + 1);
                strTotal = iTotal.ToString();
            }
            Func<string, string> oGetName = (s) => strName + "_" + s;
            // CBC constant sums have no other-specify fields, so this delegate does nothing.
            Action<string> oOtherSpecify = (a) => { };
            AnswerConstantSumHelper(oConstantSum, oIndicesValue, strTotal, oGetName, oOtherSpecify);
        }

        /// <summary>
        /// Splits strTotal over the indices. Defined values are recorded first, and the total is
        /// reduced by every amount already recorded. Unanswered indices then receive random amounts
        /// in shuffled order: the item where the loop stops takes the remainder, and any after it
        /// take 0.
        /// </summary>
        protected virtual void AnswerConstantSumHelper(XElement oCsQuest, string[] oIndices, string strTotal, Func<string, string> oGetName, Action<string> oOtherSpecify)
        {
            // wholereq decides whether zero-amount items are written to the page and get
            // other-specify text.
            bool bWholeReq = (bool)oCsQuest.Element("wholereq");
            // A missing required element counts as required.
            bool bRequired = oCsQuest.Element("required") == null || (bool)oCsQuest.Element("required");
            HashSet<string> oPreAnswered = new HashSet<string>();
            XElement question = XElement.Parse(oCsQuest.ToString());
            question.Add(new XElement("variable"));
            // First pass: defined amounts are recorded, and ignored names are set aside so they
            // are never filled.
            foreach (string strIndex in oIndices)
            {
                {
                    string strName = oGetName(strIndex);
                    question.SetElementValue("variable", strName);
                    bool bIgnore;
                    string strDefinedValue = GetDefinedValue(question, strName, !bRequired, out bIgnore);
                    if (bIgnore)
                    {
                        oPreAnswered.Add(strName);
                    }
                    else if (strDefinedValue != null)
                    {
                        AnswerQuestion(question, strName, strDefinedValue, SetValueAttribute);
                        oOtherSpecify(strIndex);
                    }
                }
            }

            // Shuffling in place spreads the large early random draws over different items.
            oIndices.Shuffle(Randomizer);
            if ((bool)oCsQuest.Element("decimal"))
            {
                double dTotal = GlobalMethods.StringToDouble(strTotal);
                // Every item with a recorded amount is subtracted, including ones recorded before
                // this call; a non-number there throws.
                foreach (string strIndex in oIndices)
                {
                    string strName = oGetName(strIndex);
                    question.SetElementValue("variable", strName);
                    string strDefinedValue;
                    if (Respondent.DataAnswers.TryGetValue(strName, out strDefinedValue))
                    {
                        double dAmount;
                        if (GlobalMethods.IsDouble(strDefinedValue, out dAmount, false))
                        {
                            dTotal -= dAmount;
                        }
                        else
                        {
                            throw new ResponderErrorException("Expected a number for " + strName + " but found: " + strDefinedValue);
                        }
                    }
                }
                // True when the remaining total has at most two decimals. In that case draws are
                // retried so the remainder keeps two decimals.
                bool bIsDoubleRounded = Math.Round(dTotal, 2) == dTotal;
                int i = 0;
                // All items but the last are filled while more than 1 remains; i is left at the
                // item where filling stopped.
                for (; i < oIndices.Length - 1 && dTotal > 1; i++)
                {
                    string strName = oGetName(oIndices[i]);
                    if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                    {
                        double dAnswerValue = 0;
                        if (!bIsDoubleRounded)
                        {
                            // An integer below floor(total) plus a fraction, rounded to two
                            // places. Example: total 10, Next gives 6, fraction 0.237, so 6.24 and
                            // 3.76 left.
                            dAnswerValue = Math.Round(Randomizer.Next((int)Math.Floor(dTotal)) + Randomizer.NextDouble(), 2);
                            dTotal -= dAnswerValue;
                        }
                        else
                        {
                            // Up to 50 draws are tried; a draw is kept as soon as the remainder is
                            // still exact to two decimals.
                            int retry = 0;
                            for (; retry < 50; retry++)
                            {
                                dAnswerValue = Math.Round(Randomizer.Next((int)Math.Floor(dTotal)) + Randomizer.NextDouble(), 2);
                                double dTemp = dTotal;
                                dTotal -= dAnswerValue;
                                if (dTotal == Math.Round(dTotal, 2))
                                {
                                    break;
                                }
                                dTotal = dTemp;
                            }
                            // After 50 failures a whole number is used, which keeps the
                            // remainder's decimals unchanged.
                            if (retry == 50)
                            {
                                dAnswerValue = Randomizer.Next((int)Math.Floor(dTotal));
                                dTotal -= dAnswerValue;
                            }
                        }
                        question.SetElementValue("variable", strName);
                        AnswerQuestion(question, strName, dAnswerValue.ToString("0.##", FormatProvider), SetValueAttribute);
                        oOtherSpecify(oIndices[i]);
                    }
                }
                {
                    // The item at i takes the whole remainder. Example: three items, total 10,
                    // with 6.24 and 2.5 already given, leaves 1.26 for the third.
                    string strName = oGetName(oIndices[i]);
                    if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                    {
                        question.SetElementValue("variable", strName);
                        AnswerQuestion(question, strName, dTotal.ToString("0.##", FormatProvider), SetValueAttribute);
                        // This item gets other-specify text only if its amount is positive or
                        // wholereq is set.
                        if (dTotal > 0 || bWholeReq)
                        {
                            oOtherSpecify(oIndices[i]);
                        }
                    }
                }
                // Every later unanswered item gets 0; it is written to the page only when wholereq
                // is set.
                i++;
                for (; i < oIndices.Length; i++)
                {
                    string strName = oGetName(oIndices[i]);
                    if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                    {
                        question.SetElementValue("variable", strName);
                        if (bWholeReq)
                        {
                            AnswerQuestion(question, strName, "0", SetValueAttribute);
                            oOtherSpecify(oIndices[i]);
                        }
                        else
                        {
                            AnswerQuestion(question, strName, "0", (n, v) => { });
                        }
                    }
                }
            }
            else
            {
                // Integer branch: int.Parse throws if the total is not a whole number.
                int iTotal = int.Parse(strTotal);
                foreach (string strIndex in oIndices)
                {
                    string strName = oGetName(strIndex);
                    string strDefinedValue;
                    // Recorded amounts, including earlier ones, reduce the total; a non-integer
                    // amount throws.
                    if (Respondent.DataAnswers.TryGetValue(strName, out strDefinedValue))
                    {
                        int iDefinedValue;
                        if (int.TryParse(strDefinedValue, out iDefinedValue))
                        {
                            iTotal -= iDefinedValue;
                        }
                        else
                        {
                            throw new ResponderErrorException("Expected a whole number for " + strName + " but found: " + strDefinedValue);
                        }
                    }
                }
                int i = 0;
                for (; i < oIndices.Length - 1 && iTotal > 0; i++)
                {
                    string strName = oGetName(oIndices[i]);
                    if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                    {
                        // Next(total) is 0 to total minus 1. Example: total 100 draws 37 leaving
                        // 63, then 20 leaving 43, and the last item gets 43.
                        int iNum = Randomizer.Next(iTotal);
                        iTotal -= iNum;
                        question.SetElementValue("variable", strName);
                        AnswerQuestion(question, strName, iNum.ToString(), SetValueAttribute);
                        oOtherSpecify(oIndices[i]);
                    }
                }
                {
                    string strName = oGetName(oIndices[i]);
                    if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                    {
                        // The item at i takes the remainder only if it is positive and then i
                        // moves past it; otherwise it joins the zero pass below.
                        if (iTotal > 0)
                        {
                            question.SetElementValue("variable", strName);
                            AnswerQuestion(question, strName, iTotal.ToString(), SetValueAttribute);
                            if (bWholeReq)
                            {
                                oOtherSpecify(oIndices[i]);
                            }
                            i++;
                        }
                    }
                    // The rest receive 0, written to the page and given other-specify text only
                    // with wholereq.
                    for (; i < oIndices.Length; i++)
                    {
                        strName = oGetName(oIndices[i]);
                        if (!oPreAnswered.Contains(strName) && !Respondent.DataAnswers.ContainsKey(strName))
                        {
                            question.SetElementValue("variable", strName);
                            if (bWholeReq)
                            {
                                AnswerQuestion(question, strName, "0", SetValueAttribute);
                                oOtherSpecify(oIndices[i]);
                            }
                            else
                            {
                                AnswerQuestion(question, strName, "0", (n, v) => { });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records strAnswer or, if present, a defined value, which must appear in oIndices or a
        /// ResponderErrorException is thrown. An ignore result, possible only when bNotRequired,
        /// records nothing and returns null.
        /// </summary>
        protected virtual string AnswerQuestionVariableDistinctValues(XElement oQuest, string strName, string strAnswer, bool bNotRequired, IList<string> oIndices, Action<string, string> oAction)
        {
            bool bIgnore;
            string strDefinedValue = GetDefinedValue(oQuest, strName, bNotRequired, out bIgnore);
            if (bIgnore)
            {
                return null;
            }
            if (strDefinedValue != null)
            {
                if (oIndices.IndexOf(strDefinedValue) != -1)
                {
                    strAnswer = strDefinedValue;
                    AnswerQuestion(oQuest, strName, strDefinedValue, oAction);
                }
                else
                {
                    throw new ResponderErrorException("Expected " + string.Join(",", oIndices) + " for " + strName + " but found: " + strDefinedValue);
                }
            }
            AnswerQuestion(oQuest, strName, strAnswer, oAction);
            return strAnswer;
        }

        /// <summary>
        /// Records strValue unless a defined value passes the predicate and replaces it. An ignore
        /// result, possible only when bNotRequired, records nothing.
        /// </summary>
        protected void TryAnswerQuestion(XElement oQuest, string strKey, string strValue, Action<string, string> oAction, Predicate<string> oValidDefinedAnswer, bool bNotRequired = false)
        {
            bool bIgnore;
            string strDefinedValue = GetDefinedValue(oQuest, strKey, bNotRequired, out bIgnore);
            if (bIgnore)
            {
                return;
            }
            if (strDefinedValue != null)
            {
                if (oValidDefinedAnswer(strDefinedValue))
                {
                    strValue = strDefinedValue;
                }
            }
            AnswerQuestion(oQuest, strKey, strValue, oAction);
        }

        /// <summary>
        /// The single point where answers are stored. It runs the variable hook, fires the before
        /// event, stores the value, runs the page action and fires the after event, in that order.
        /// </summary>
        protected void AnswerQuestion(XElement oQuest, string strKey, string strValue, Action<string, string> oAction)
        {
            HandleVariableEvents();
            FireBeforeAnswerCurrentQuestionVariable(oQuest, strKey, strValue);
            // DataAnswers uses the bare key, while SubmittedAnswers adds the loop suffix, so the
            // same variable in different loop iterations stays separate there.
            Respondent.DataAnswers[strKey] = strValue;
            DefinedValues.SubmittedAnswers[strKey + LoopSuffix] = strValue;
            // A null action records the answer without touching the page, as the ACBC BYO blanking
            // does.
            if (oAction != null)
            {
                oAction(strKey, strValue);
            }
            FireAfterAnswerCurrentQuestionVariable(oQuest, strKey, strValue);
        }
        
        /// <summary>
        /// Two pages count as equal when the SHA-256 hashes of their UTF-8 text match.
        /// </summary>
        protected static bool ComparePages(string strOldPage, string strNewPage)
        {
            string first = Sha256Hash(strOldPage);
            string second = Sha256Hash(strNewPage);
            return (first == second);
        }
        
        protected static string Sha256Hash(string str)
        {
            SHA256 oSha256Hash = SHA256.Create();
            // Each hash byte becomes two lowercase hex digits, so the result is 64 characters
            // long.
            return oSha256Hash.ComputeHash(Encoding.UTF8.GetBytes(str)).Select(b => b.ToString("x2")).Aggregate((x, y) => x + y);
        }

        /// <summary>
        /// Returns exactly iLength characters of the lorem ipsum text, repeating it from the start
        /// as needed. Zero gives an empty string. Example: a request 10 characters longer than the
        /// text returns the whole text followed by its first 10 characters.
        /// </summary>
        protected string GetLoremIpsum(int iLength) 
        {
            var lorem = new StringBuilder(LoremIpsum.Substring(0, Math.Min(iLength, LoremIpsum.Length)));

            while (lorem.Length < iLength)
            {
                lorem.Append(LoremIpsum.Substring(0, Math.Min(iLength - lorem.Length, LoremIpsum.Length)));
            }

            return lorem.ToString();
        }

        /// <summary>
        /// Looks up a predefined value for strKey plus the loop suffix. It returns that value, or
        /// null when there is none, and reports an ignore request in bIgnore. An early-stop result
        /// calls HandleStopQuestion first. A failed Compute with a message throws
        /// ResponderErrorException.
        /// </summary>
        protected string GetDefinedValue(XElement xml, string strKey, bool bNotRequired, out bool bIgnore)
        {
            bool bEarlyStop;
            string strAnswer;
            // The generator is passed in, so any random defined values draw from the same sequence
            // as the rest of the respondent's answers.
            if (DefinedValues.Compute(xml, Randomizer, strKey + LoopSuffix,
                Respondent.RespondentNumber,
                Respondent.PageNumber, out strAnswer, out bIgnore, out bEarlyStop))
            {
                if (bEarlyStop)
                {
                    HandleStopQuestion(strKey + LoopSuffix);
                }
                // An ignore request only stands when the caller says the variable is not required.
                bIgnore &= bNotRequired;
                return strAnswer;
            } 
            // Compute returned false: a non-null strAnswer holds an error message, while null
            // simply means no defined value.
            if (strAnswer != null)
            {
                throw new ResponderErrorException(string.Format("Encountered error on '{0}' - {1}", strKey + LoopSuffix, strAnswer));
            }
            return null;
        }

        /// <summary>
        /// Creates a seeded generator whose seed is derived from the respondent number, then
        /// discards a few values. Example: 12345 gives w 2345 and seed 28310246; 28310246 mod 5 is
        /// 1, so two values are discarded.
        /// </summary>
        protected void SWckRand(int iSeed)
        { 
            // seed a random number generator with a 
            // number derived from the respondent number 
            int w = iSeed % 10000; 
            int x = (((w * 3141 + (iSeed/10000) * 5821) % 10000 * 10000 + w * 5821) % 100000000 + 1) % 100000000;
            Randomizer = new Random(x);
 
            // Spin the random number generator a variable 
            // number of times, so that it will produce a different 
            // series of random numbers for each respondent number
            int y = x % 5 + 1;
            // Discards x % 5 + 1 values, so between one and five.
            while (y > 0)
            {
                Randomizer.Next();
                --y;
            }
        }

        /// <summary>
        /// Builds ".value" for each study loop the respondent is inside, in the study's loop order.
        /// Example: loops A at 2 and B at 1 give ".2.1". Null Loops gives "".
        /// </summary>
        protected string GetLoopSuffix()
        {
            Dictionary<string, int> oLoops = Respondent.Loops;
            string strLoop = "";
            if (oLoops != null)
            {
                foreach (CLoop oLoop in CGlobalVariables.Singleton.Study.QuestionManager.Loops)
                {
                    int iVal;
                    if (oLoops.TryGetValue(oLoop.Name, out iVal))
                    {
                        strLoop += "." + iVal;
                    }
                }
            }
            return strLoop;
        }

        /// <summary>
        /// A required question is always answered, and no random number is drawn for it. Otherwise
        /// it is answered when a 0 to 100 draw is at most AnswerRate, so AnswerRate 100 always
        /// answers and 0 answers 1 time in 101.
        /// </summary>
        protected bool ShouldAnswer(XElement oQuest)
        {
            return (oQuest.Element("required") != null && (bool) oQuest.Element("required") || Randomizer.Next(101) <= AnswerRate);
        }

        protected static string GetGridVarName(XElement oVar, string strVarDir, string strIndex)
        {
            XElement varName = oVar.Element("name");
            // For rows the column is appended ("q_r2" with "3" gives "q_r2_c3"). Otherwise "_r"
            // plus the index is put before a trailing "_c" and digits ("q_c3" with "2" gives
            // "q_r2_c3"); a name without that ending is returned unchanged.
            return strVarDir == "rows" ? varName.Value + "_c" + strIndex : Regex.Replace(varName.Value, @"(.*?)(_c\d+)$", @"$1_r" + strIndex + @"$2");
        }

        /// <summary>
        /// The page-level event carries no question; it fires after the loop suffix is built and
        /// before any question.
        /// </summary>
        protected void FireBeforeAnswerAnyQuestions()
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.BEFORE_ALL,
                    Respondent = Respondent,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// Fires before the question's type dispatch, carrying the question element and name.
        /// </summary>
        protected void FireBeforeAnswerCurrentQuestion(XElement strQuestionXML, string strName)
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.BEFORE_QUESTION,
                    Respondent = Respondent,
                    Question = strQuestionXML,
                    Name = strName,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// Fires inside AnswerQuestion before the value is stored, so handlers see the previous
        /// DataAnswers state.
        /// </summary>
        protected void FireBeforeAnswerCurrentQuestionVariable(XElement strQuestionXML, string strName, string strValue)
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.BEFORE_VARIABLE,
                    Respondent = Respondent,
                    Question = strQuestionXML,
                    Name = strName,
                    Value = strValue,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// Fires after the value is stored and the page action has run.
        /// </summary>
        protected void FireAfterAnswerCurrentQuestionVariable(XElement strQuestionXML, string strName, string strValue)
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.AFTER_VARIABLE,
                    Respondent = Respondent,
                    Question = strQuestionXML,
                    Name = strName,
                    Value = strValue,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// The after-question event carries the question element but no Name.
        /// </summary>
        protected void FireAfterAnswerCurrentQuestion(XElement strQuestionXML, string strName)
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.AFTER_QUESTION,
                    Respondent = Respondent,
                    Question = strQuestionXML,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// Fires once per page, after a pass with no restart.
        /// </summary>
        protected void FireAfterAnswerAllQuestions()
        {
            if (ResponderAction != null)
            {
                ResponderAction(new ResponderEventArgs
                {
                    Order = ResponderOrder.AFTER_ALL,
                    Respondent = Respondent,
                    LoopSuffix = LoopSuffix
                });
            }
        }

        /// <summary>
        /// Marked as the code-contracts invariant method; the body states no conditions.
        /// </summary>
        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }
    }
}
