/*
 * Checks the compiled instructions of a constructed list's script against the list manager. Each
 * list that a function call refers to, directly or through a question or loop, must have the same
 * parent as the constructed list. The question and list managers come from the global event
 * manager. Only top-level expressions that are function calls are walked, and the walk stops once
 * the result reports failure. MIRROR calls only warn, and only when parent item counts differ.
 */
using System;
using System.Text.RegularExpressions;

using BRASATEC.Data;

namespace BRASATEC.ZaldeVia {
	public class CConstructedListChecker {

		public CParseResult CheckListScript(System.Collections.ArrayList oIL, string strParentListName, string strConstructedListName) {
			
			CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
			CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			CParseResult oParseResult = new CParseResult();

			// An empty instruction list is an error in itself.
			if (oIL.Count == 0) {
				oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_EMPTY_INSTRUCTIONS;
				return oParseResult;
			}

			foreach (object oILItem in oIL) {

				// Types are compared by short name. Only CILExpression items that wrap a
				// CILFunctionCall are checked; all others are skipped.
				if (oILItem.GetType().Name == "CILExpression") {

					CILExpression oExp = (CILExpression)oILItem;

					if (oExp.GetIILExpression().GetType().Name == "CILFunctionCall") {

						CILFunctionCall oFunC = (CILFunctionCall)oExp.GetIILExpression();

						// For functions whose token ends in LOOPLIST, only LOOP arguments resolve,
						// to their loop's list. Other calls resolve by argument type.
						bool bLoopFunc = oExp.GetIILExpression().Token.Value.EndsWith("LOOPLIST");
						for (int i = 0; i < oFunC.NumArgs; i++) {
							IILExpression oArg = oFunC.GetArgument(i);
							string strSymName = oArg.Token.Value;
							// When the LoopVar pattern matches, group 1 is the symbol name used
							// for lookups. The full token still gives the LIST name and the error
							// position.
							Match oMatches = CGlobalVariables.Singleton.LoopVar.Match(oArg.Token.Value);
							if (oMatches.Success) {
								strSymName = oMatches.Groups[1].Value;
							}

							string strListName = "";

							if (bLoopFunc) {
								if (oArg.ILType == EIlType.Enum.LOOP) {
									int iLoopIndex = oQuestionManager.Loops.GetLoopIndex(strSymName);
									strListName = oQuestionManager.Loops[iLoopIndex].ListName;
								}
							} else {
								switch (oArg.ILType) {
								case EIlType.Enum.GRID_RADIO:
									strListName = ((IListQuestion)oQuestionManager.GetQuestionFromSymbol(oListManager, strSymName)).GetListName(strSymName);
									break;
								case EIlType.Enum.LIST:
									strListName = oArg.Token.Value;
									break;
								case EIlType.Enum.MULTI_NUMERIC:
									strListName = ((IListQuestion)oQuestionManager.GetQuestionFromSymbol(oListManager, strSymName)).GetListName(strSymName);
									break;
								case EIlType.Enum.MULTI_SELECT:
									strListName = ((IListQuestion)oQuestionManager.GetQuestionFromSymbol(oListManager, strSymName)).GetListName(strSymName);
									break;
								case EIlType.Enum.SINGLE_SELECT:
									strListName = ((IListQuestion)oQuestionManager.GetQuestionFromSymbol(oListManager, strSymName)).GetListName(strSymName);
									break;
								default:
									break;
								}
							}

							// An empty name means the argument refers to no list, so it is
							// skipped.
							if (strListName != "") {
								CPredefinedList oParent = oListManager.GetParentListByName(strListName);
								if (oParent == null) {
									oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_UNDEFINED_REFERENCED_PARENT_LIST;
									oParseResult.Line = oArg.Token.Line;
									oParseResult.Column = oArg.Token.Column;
									oParseResult.Length = oArg.Token.Value.Length;
									oParseResult.Value = oArg.Token.Value;
									// This break leaves only the argument loop; the Failed check
									// below leaves the instruction loop.
									break;
								}
								// MIRROR compares item counts, not parent names. A 5-item own
								// parent against a 4-item referenced parent gives a warning; equal
								// counts give nothing. Either way, only the first resolved
								// argument is checked.
								if (String.Compare(oFunC.Token.Value, "Mirror", StringComparison.OrdinalIgnoreCase) == 0) {
									if (oListManager.GetParentListByName(strParentListName).Count != oParent.Count) {
										oParseResult.Warning = true;
										oParseResult.Value = string.Format("The constructed list '{0}' is using MIRROR on a list whose parent '{1}' has a different number of items than parent '{2}'.", strConstructedListName, oParent.Name, strParentListName);
										oParseResult.Line = oArg.Token.Line;
										oParseResult.Column = oArg.Token.Column;
										oParseResult.Length = oArg.Token.Value.Length;
									}
									break;
								} else if (strParentListName != oParent.Name) {
									oParseResult.Error = CParseResult.ENUM_PARSE_ERROR.PE_DIFFERENT_PARENT_LISTS;
									oParseResult.Line = oArg.Token.Line;
									oParseResult.Column = oArg.Token.Column;
									oParseResult.Length = oArg.Token.Value.Length;
									oParseResult.Value = oArg.Token.Value;
									break;
								}
							}
						}
						if (oParseResult.Failed) {
							break;
						}
					}
				}
			}
			return oParseResult;
		}

	}


}
