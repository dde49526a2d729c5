/*
 * Ties a question to a MaxDiff exercise, which is found through the global event manager's
 * "CMaxDiffManager" listener by this question's Name, and to the exercise's item list, which comes
 * from the "CListManager" listener. LoadUploadSymbols adds upload symbols "_b", "_w" and
 * "_anchor", depending on the exercise's response type and indirect scaling. Each symbol holds its
 * inputs in ToExportSymbolArgs and a delegate that builds its export symbol later.
 * AddVariableSymbolNames and AddVariablesToSymbolTable derive "_b" and "_w" from the same
 * response-type rule. PrintToFile uses dictSettings as shared state so that each exercise's
 * template is printed in full only once. GetValueLabels numbers list items from 1 to match the
 * verifier range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{

/// <summary>
/// Question to handle data entry of maxdiff data.
/// Sub class of CQuestion, includes information for maxdiff data entry.
/// </summary>
[Serializable()]
class CMaxDiffQuestion : CQuestion
{
	
	#region Properties
	
	/// <summary>
	/// Returns if clipboardable, which in this case is false.
	/// </summary>
	public override bool IsClipboardable
	{
		get { return false; }
	}

	#endregion

	/// <summary>
	/// Constructor
	/// </summary>
	public CMaxDiffQuestion()
	{
	}
	
	/// <summary>
	/// serialization constructor
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public CMaxDiffQuestion(SerializationInfo info, StreamingContext context)
	{
		// Only these three values are restored, under these key names, so the keys must match
		// those used when the object was serialized; all other state keeps its default.
		Name = info.GetString("Name");
		QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
		QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
	}

	/// <summary>
	/// Symbols are appended to oSymbolTable in a fixed order: "_b", then "_w", then "_anchor", each
	/// only when its condition holds.
	/// </summary>
	public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
	{
		if (strLoopSuffix != "")
		{
			// Throwing before any lookup means nothing is added to the table for a looped use.
			throw new Exception(Name +" is not allowed in a loop.");
		}
		CMaxDiffManager oManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
		CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
		
		CMaxDiffExercise oExercise = oManager.ExerciseByQName(Name);
		
		// When the exercise's list has no parent list, the method adds no symbols and returns
		// without error.
		CPredefinedList oParentList = oListManager.GetParentListByName(oExercise.ListName);
		if (oParentList != null)
		{
			// For BEST_AND_WORST the verifier's FieldType becomes the MAXDIFF type text followed
			// by a new line and "Best != Worst". Other response types get the bare type text.
			string strResponseType = "";
			
			if (oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST)
			{
				strResponseType = "\r\nBest != Worst";
			}
			CUploadSymbol oUploadSymbol;
			// The best-answer symbol exists for BEST_AND_WORST and BEST_ONLY. In BEST_AND_WORST
			// both symbols are added, "_b" first.
			if (oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST ||
		    oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY)
			{
			
				oUploadSymbol = new CUploadSymbol();
				oUploadSymbol.SymbolUse = enumType;
				oUploadSymbol.Name = Name + "_b";
				oUploadSymbol.UploadType = "int";
				oUploadSymbol.IsGeneratable = true;
				// Answers are positions within the parent list, so the valid range is 1 to the
				// list size.
				oUploadSymbol.Verifier = new CRangeVerifier<int> { FieldType = EQuestionType.EnumToString(EQuestionType.Enum.MAXDIFF) + strResponseType, Min = 1, Max = oParentList.Count };
				oUploadSymbol.Owner = this;
			
				oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name );
			
				// The export delegate casts oValues[0], [1] and [2] to the export name, the
				// exercise and the list, so these slots must keep this order.
				oUploadSymbol.ToExportSymbolArgs = new object[3];
				oUploadSymbol.ToExportSymbolArgs[0] = oUploadSymbol.Name;
				oUploadSymbol.ToExportSymbolArgs[1] = oExercise;
				oUploadSymbol.ToExportSymbolArgs[2] = oParentList;
			
				oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				{ 
					var strExportName = (string)oValues[0];
					var oMxExercise = (CMaxDiffExercise)oValues[1];
					var oList = (CPredefinedList)oValues[2];
					
					var oExSym = new CExportSymbol();
					oExSym.Name = strExportName;
					oExSym.ExportType = EExportType.Enum.NUMERIC;
					// The width holds the largest list position, e.g. a 12-item list gives width
					// 2, matching the verifier's upper limit.
					oExSym.Width = oList.Count.ToString().Length;
					// SetVariableLabel starts the label with the question's Name rather than the
					// export name, so "_b" and "_w" share that prefix.
					oExSym.VariableLabel = SetVariableLabel(oJob, oMxExercise, oMxExercise.BestText);
					oExSym.DataTags.Add(strExportName);
					
					return new List<CExportSymbol>(new CExportSymbol[] { oExSym });
				};
			
				oSymbolTable.Add(oUploadSymbol);
			}
			
			
			
			// The worst-answer symbol exists for BEST_AND_WORST and WORST_ONLY, with the same 1 to
			// list-size range as the best answer.
			if (oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST ||
		    	oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
			{
				oUploadSymbol = new CUploadSymbol();
				oUploadSymbol.SymbolUse = enumType;
				oUploadSymbol.Name = Name + "_w";
				oUploadSymbol.UploadType = "int";
				oUploadSymbol.IsGeneratable = true;
				oUploadSymbol.Verifier = new CRangeVerifier<int> { FieldType = EQuestionType.EnumToString(EQuestionType.Enum.MAXDIFF) + strResponseType, Min = 1, Max = oParentList.Count };
				oUploadSymbol.Owner = this;

				oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);

				oUploadSymbol.ToExportSymbolArgs = new object[3];
				oUploadSymbol.ToExportSymbolArgs[0] = oUploadSymbol.Name;
				oUploadSymbol.ToExportSymbolArgs[1] = oExercise;
				oUploadSymbol.ToExportSymbolArgs[2] = oParentList;
				
				oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				{ 
					var strExportName = (string)oValues[0];
					var oMxExercise = (CMaxDiffExercise)oValues[1];
					var oList = (CPredefinedList)oValues[2];
				
					var oExSym = new CExportSymbol();
					oExSym.Name = strExportName;
					oExSym.ExportType = EExportType.Enum.NUMERIC;
					oExSym.Width = oList.Count.ToString().Length;
					oExSym.VariableLabel = SetVariableLabel(oJob, oMxExercise, oMxExercise.WorstText);
					oExSym.DataTags.Add(strExportName);
					
					return new List<CExportSymbol>(new CExportSymbol[] { oExSym });
				};
			
				oSymbolTable.Add(oUploadSymbol);
			}

			// The anchor symbol is added only for exercises that use indirect scaling.
			if (oExercise.UseIndirectScaling == true)
			{
			    string strResponse1, strResponse2, strResponse3;
				
				// The stripping engine lives only for the three lookups and is disposed when the
				// using block ends.
				using (var strippingEngine = new Perltools())
				{
					// Each anchor response is looked up by key 1, 2 or 3. When stripping HTML
					// leaves an empty string, for example text made only of markup, the raw text
					// is kept so the category label is never empty.
					var response = oExercise.IndirectResponses.Find(pair => pair.Key == 1).Value;
					strResponse1 = strippingEngine.StripHtml(response);
					if (strResponse1.Length == 0) {
						strResponse1 = response;
					}
					
					response = oExercise.IndirectResponses.Find(pair => pair.Key == 2).Value;
					strResponse2 = strippingEngine.StripHtml(response);
					if (strResponse2.Length == 0) {
						strResponse2 = response;
					}
					
					response = oExercise.IndirectResponses.Find(pair => pair.Key == 3).Value;
					strResponse3 = strippingEngine.StripHtml(response);
					if (strResponse3.Length == 0) {
						strResponse3 = response;
					}
					
				}
				// The verifier maps the three stripped response texts to codes 1, 2 and 3, so an
				// anchor answer is valid only as one of those codes.
				CCategoryVerifier verifier = new CCategoryVerifier(
					EQuestionType.EnumToString(EQuestionType.Enum.MAXDIFF) + " Anchor",
				    new KeyValuePair<string, int>[]
				    {
				        new KeyValuePair<string, int>(strResponse1, 1),
				        new KeyValuePair<string, int>(strResponse2, 2),
				        new KeyValuePair<string, int>(strResponse3, 3)
				    });

				oUploadSymbol = new CUploadSymbol();
				oUploadSymbol.SymbolUse = enumType;
				oUploadSymbol.Name = Name + "_anchor";
				oUploadSymbol.UploadType = "int";
				oUploadSymbol.IsGeneratable = true;
				oUploadSymbol.Verifier = verifier;
				oUploadSymbol.Owner = this;

				oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);

				oUploadSymbol.ToExportSymbolArgs = new object[3];
				oUploadSymbol.ToExportSymbolArgs[0] = oUploadSymbol.Name;
				oUploadSymbol.ToExportSymbolArgs[1] = oExercise;
				oUploadSymbol.ToExportSymbolArgs[2] = oParentList;
				
				oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				{ 
					var strExportName = (string)oValues[0];
					var oMxExercise = (CMaxDiffExercise)oValues[1];
				
					var oExSym = new CExportSymbol();
					oExSym.Name = strExportName;
					oExSym.ExportType = EExportType.Enum.NUMERIC;
					// The anchor codes are 1 to 3, so a single digit always fits.
					oExSym.Width = 1; 
					// Unlike "_b" and "_w", the anchor label starts with the export name and uses
					// the indirect question text instead of the job's label flags.
					oExSym.VariableLabel = strExportName + " - " + oMxExercise.IndirectQuestionText.Text;
					oExSym.DataTags.Add(strExportName);
					
					return new List<CExportSymbol>(new CExportSymbol[] { oExSym });
				};
					
					
				// Only oValues[1], the exercise, is read. Labels are the raw responses passed
				// through TrimHtml, with the job's StripHtmlFromLabels setting deciding how markup
				// is handled.
				oUploadSymbol.ValueLabels = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				{
					var oMxExercise = (CMaxDiffExercise)oValues[1];
					
					var oLabels = new List<CExportSymbol.SValueLabel>
					{
					    new CExportSymbol.SValueLabel{Value = 1, Label = 
					    		GlobalMethods.TrimHtml(oMxExercise.IndirectResponses.Find(pair => pair.Key == 1).Value, oJob.StripHtmlFromLabels)},
					    new CExportSymbol.SValueLabel{Value = 2, Label = 
					    		GlobalMethods.TrimHtml(oMxExercise.IndirectResponses.Find(pair => pair.Key == 2).Value, oJob.StripHtmlFromLabels)},
					    new CExportSymbol.SValueLabel{Value = 3, Label = 
					    		GlobalMethods.TrimHtml(oMxExercise.IndirectResponses.Find(pair => pair.Key == 3).Value, oJob.StripHtmlFromLabels)}
					};
					
					return oLabels;
				};
				
				
				oSymbolTable.Add(oUploadSymbol);
			}
		}
	}
	
	/// <summary>
	/// The label is built as Name + " - ", then Header1 and Header2 when their flags are set, then
	/// the items header and oFormText when ADDITIONAL is set, each followed by a space. For
	/// example, HEADER1|ADDITIONAL with header "Rate", items header "Items" and best text "Most"
	/// gives "Q1 - Rate Items Most ", and HTML is stripped last if the job asks.
	/// </summary>
	private string SetVariableLabel(ICreateExportSymbols oJob, CMaxDiffExercise oMaxDiffExercise, CFormattedText oFormText)
	{
		string result = Name + " - ";
		// SPSSVariableLabelSource is a flags value, so any combination of the three sources can
		// apply at once.
		if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
			result += oMaxDiffExercise.Header1Text.Text + " ";
		if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
			result += oMaxDiffExercise.Header2Text.Text + " ";
		if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
		{
			result += oMaxDiffExercise.ItemsHeaderText.Text + " ";
			result += oFormText.Text + " ";
		}
		
		if(oJob.StripHtmlFromLabels)
		{
			result = GlobalMethods.StripHtml(result);
		}
		return result;
	}
	
	/// <summary>
	/// Returns list of variable names for variables answered in this question.
	/// </summary>
	/// <param name="oListMgr">The list manager</param>
	/// <param name="lstNames">List of names</param>
	public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
	{
		// The anchor variable is not listed here, only the best and worst answer variables.
		var oMxManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
		// "_b" is listed unless the exercise collects only the worst answer, and "_w" when it collects
		// the worst answer, as LoadUploadSymbols makes them.
		EMaxdiffResponses.Enum eResponseType = oMxManager.ExerciseByQName(Name).MaxDiffResponseType;
		if (eResponseType != EMaxdiffResponses.Enum.WORST_ONLY)
		{
			lstNames.Add(Name + "_b");
		}
		
		if (eResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || eResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
		{
			lstNames.Add(Name + "_w");
		}
	}

    /// <summary>
    /// Add this question's variable(s) to the symbol table in logic
    /// </summary>
    /// <param name="oTableBuilder"></param>
    public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
    {
        // Each answer variable is registered twice, once as SINGLE_SELECT and once as NUMBER_TYPE.
        // The question's own Name is always added as a MAXDIFF_SET, whatever the response type.
        var oMxManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
        EMaxdiffResponses.Enum eResponseType = oMxManager.ExerciseByQName(Name).MaxDiffResponseType;
        if (eResponseType != EMaxdiffResponses.Enum.WORST_ONLY)
        {
            oTableBuilder.AddVarDef(Name + "_b", EIlType.Enum.SINGLE_SELECT);
            oTableBuilder.AddVarDef(Name + "_b", EIlType.Enum.NUMBER_TYPE);
        }

        if (eResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST || eResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
        {
            oTableBuilder.AddVarDef(Name + "_w", EIlType.Enum.SINGLE_SELECT);
            oTableBuilder.AddVarDef(Name + "_w", EIlType.Enum.NUMBER_TYPE);
        }

        oTableBuilder.AddVarDef(Name, EIlType.Enum.MAXDIFF_SET);
    }

	/// <summary>
	/// Returns a clone of this question
	/// </summary>
	/// <returns></returns>
	public override CQuestion Clone()
	{
		// Only Name, QuestionType and a cloned QuestionPS are copied. The clone reaches the same
		// exercise because the exercise is found by Name.
		CMaxDiffQuestion oQuestion = new CMaxDiffQuestion();
		oQuestion.Name = Name;
		oQuestion.QuestionType = QuestionType;
		oQuestion.QuestionPS = QuestionPS.Clone();
	
		return oQuestion;
	}
	
	/// <summary>
	/// Returns the question's list name
	/// </summary>
	/// <param name="strSymbol"></param>
	/// <returns></returns>
	public override string GetListName(string strSymbol)
	{
		CMaxDiffManager oManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
		return oManager.ExerciseByQName(Name).ListName;
	}

	/// <summary>
	/// Prints the question data out to file.
	/// </summary>
	/// <param name="oFile">The print file</param>
	/// <param name="dictSettings">Settings</param>
	/// <param name="bForce">force print</param>
	public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
	{
		// Nothing is printed unless the question's print setting is checked or bForce is true.
		if (!QuestionPS.Checked && !bForce)
			return;
		
		oFile.Header3("Question Name: " + Name);
		
		oFile.Label2("Type");
		oFile.WriteLine(EQuestionType.EnumToString(QuestionType));
		
		// Only the presence of this key matters; its value is never read.
		bool bPrintHeaders = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
		
		IList oQ = null;
		
		CMaxDiffManager oManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
		CMaxDiffExercise oExercise = oManager.ExerciseByQName(Name);
			
		// The key joins the MaxDiff print type number and the exercise id with "_". The first
		// question printed for an exercise writes the full template and stores its Name under the
		// key. Later questions on that exercise print only a reference to that name.
		string strTemplate = "" + (int)(EPrintStudyQuestionTypes.Enum.PST_MAXDIFF) + "_" + oExercise.ExerciseId;	
		
		oFile.Label2("Additional Settings");
		oFile.WriteLine("See MaxDiff Section");
		oFile.ShortSeparator();

		
		if(dictSettings.Contains(strTemplate))
		{
			oFile.WriteLine("");
			oFile.WriteLine("[See " + Convert.ToString(dictSettings[strTemplate]) + " for template]");
			// Returning here also skips the error-text section, which is printed only with the
			// full template.
			return;
		}
		else
		{
		
			// The key is recorded before the template is written; the Contains check above keeps
			// Hashtable.Add from throwing on a duplicate key.
			dictSettings.Add(strTemplate, Name);
			
			
			// Each optional text is printed only when it is non-empty. With header labels on, a
			// Label1 caption comes before it; otherwise a blank line separates it.
			if(oExercise.Header1Text.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Header 1");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.Header1Text.Text);
			}
			
			if(oExercise.Header2Text.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Header 2");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.Header2Text.Text);
			}
			
			if(oExercise.BestText.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Best Label");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.BestText.Text);
			}
			
			if(oExercise.WorstText.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Worst Label");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.WorstText.Text);
			}
			
			if(oExercise.ItemsHeaderText.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Items Header Label");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.ItemsHeaderText.Text);	
			}
			
			oFile.Label1("Items");
	
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			// The printed items come from GetListByName on the exercise's list name.
			oQ = oListMgr.GetListByName(oExercise.ListName);
			if (oQ == null)
			{
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else
			{
				// PS_LIST_QUESTION_VIEW is set only for the nested list print and removed right
				// after, so later questions do not inherit it. It must not already be present,
				// since Hashtable.Add throws on a duplicate key.
				IPrintStudy oPrintStudy = (IPrintStudy)oQ;
				
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
				oPrintStudy.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
			}	

			if(oExercise.FooterText.Text != "")
			{
				if(bPrintHeaders)
				{
					oFile.Label1("Footer");
				}
				else
				{
					oFile.WriteLine("");
				}
				
				oFile.WriteLine(oExercise.FooterText.Text);
			}
		}
		
		
		// The error text appears only when the settings contain this key and the exercise's error
		// text is non-empty.
		if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT))
		{
			if(oExercise.ErrorText != "")
			{
				oFile.Label1("Error Text");
				oFile.WriteLine(oExercise.ErrorText);
			}
		}
	}



    public override EDataCategory.Enum Category
    {
        get { return EDataCategory.Enum.MAXDIFF; }
    }

    /// <summary>
    /// Returns null when the parent list is missing or empty. An export name ending in "_anchor"
    /// gets three labels from the raw indirect responses keyed 1 to 3. Any other name gets one
    /// label per list item, numbered in list order.
    /// </summary>
    public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
    {
        CMaxDiffManager oManager = (CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager");
        CListManager oLists = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

        CMaxDiffExercise oExercise = oManager.ExerciseByQName(Name);

        CPredefinedList oOrigList = oLists.GetParentListByName(oExercise.ListName);
        List<CExportSymbol.SValueLabel> oLabels = null;
        if (oOrigList != null &&
            oOrigList.Count > 0)
        {
            oLabels = new List<CExportSymbol.SValueLabel>();

            if(strExportName.EndsWith("_anchor"))
            {
                oLabels.AddRange(
                          new List<CExportSymbol.SValueLabel>{
                                  new CExportSymbol.SValueLabel { Value = 1, Label = oExercise.IndirectResponses.Find(pair => pair.Key == 1).Value },
					              new CExportSymbol.SValueLabel { Value = 2, Label = oExercise.IndirectResponses.Find(pair => pair.Key == 2).Value },
					              new CExportSymbol.SValueLabel { Value = 3, Label = oExercise.IndirectResponses.Find(pair => pair.Key == 3).Value }
                                  });
            }
            else
            {
            
                // Select's index is zero-based, so items A, B, C become 1 A, 2 B, 3 C, matching
                // the 1 to Count range of the upload verifiers.
                oLabels.AddRange(oOrigList.Select((t, i) => new CExportSymbol.SValueLabel
                {
                    Value = i + 1,
                    Label = t.Label
                }));
            }
        
        
        }

        return oLabels;
    }
}
}
