/*
 * Represents a list built from a parent list by a script. It holds a name, a parent list name, the
 * script text and print settings, and carries them through study files, clipboard XML, binary
 * serialization and clones. Rename and delete messages keep Parent and Name in step with the other
 * lists of the study. StudyVerify checks the script in three stages: parse, type check, then list
 * check. GetQstObject passes the script through ScriptMethods.STP and builds a "CList" object that
 * holds the parent and the logic. Printing has two layouts: a question view, which nests the
 * parent list's own printout, and a standalone list section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.Linq;

using BRASATEC.Data;

namespace BRASATEC.ZaldeVia {
	[Serializable]
	public class CConstructedList : DataClipboardModel<CConstructedList>, IList, IClipboardXml, IPrintStudy {

		/// <summary>
		/// Load accepts version 1 or this version, and version 1 carries no print settings. Save
		/// always writes this number first.
		/// </summary>
		private const int CurrentVersion = 2;

		private const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "constructedList";

		public EListType.Enum ListType { get { return EListType.Enum.CONSTRUCTED; } }
		string IList.Name { get { return Name; } set { Name = value; } }

		public CPrintSettings ListPS { get; set; }
		public string Name { get; set; }
		public string Parent { get; set; }
		public string Script { get; set; }

		IList IList.Clone() { return Clone(); }

		#region List Functions

		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs) {
			bool bDoesMessageInvalidate = false;
			// A delete that names the parent, compared case-insensitively, invalidates this list.
			// varArgs[0] must be an IList<string>. Other messages never invalidate.
			if (enumMsg == EEventMessage.Enum.DELETE_LISTS && ((IList<string>)varArgs[0]).Any(t => String.Compare(t, Parent, StringComparison.OrdinalIgnoreCase) == 0)) {
				bDoesMessageInvalidate = true;
			}
			return bDoesMessageInvalidate;
		}

		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs) {
			switch (enumMsg) {
			case EEventMessage.Enum.RENAME_LIST:
				//Variant: oldListName, newListName
				HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
				break;
			case EEventMessage.Enum.DELETE_LISTS:
				//Variant: IList<string>
				HandleDeleteLists((IList<string>)varArgs[0]);
				break;
			default:
				break;
			}
		}

		#endregion

		#region Clipboard

		public override string ElementName {
			get {
				return CConstructedList.ClipboardXmlElementName;
			}
		}

		public override XElement GetElement() {
			return new XElement(CConstructedList.ClipboardXmlElementName,
				new XAttribute("version", CConstructedList.ClipboardXmlCurrentVersion),
				new XElement("name", this.Name),
				new XElement("parent", this.Parent),
				new XElement("script", this.Script),
				this.ListPS.GetElement()
				);
		}

		public override void SetElement(XElement xml) {
			// we are immediately grabbing input from the clipboard, which the user must be
			// responsible for, so we don't have to worry about always having it available
			if (xml.Name == CConstructedList.ClipboardXmlElementName && xml.Attribute("version").Value == CConstructedList.ClipboardXmlCurrentVersion) {
				this.Name = XElementHelper.Text(xml.Element("name"));
				this.Parent = XElementHelper.Text(xml.Element("parent"));
				this.Script = XElementHelper.Text(xml.Element("script"));
				this.ListPS.SetElement(xml.Element("printSettings"));
			}
		}

		#endregion

		#region Private List Functions

		private void HandleDeleteLists(IEnumerable<string> oListNames) {
			foreach (string strName in oListNames) {
				// The names are compared with ==, so case matters here. On a match Parent becomes
				// empty and the loop stops.
				if (Parent == strName) {
					Parent = "";
					break;
				}
			}
		}

		private void HandleRenameList(string strOldListName, string strNewListName) {
			// Parent and Name are checked on their own, so one rename can update both. For
			// example, renaming "Brands" to "Brands2" when Parent is "brands" sets Parent to
			// "Brands2".
			if (String.Compare(strOldListName, Parent, StringComparison.OrdinalIgnoreCase) == 0) {
				Parent = strNewListName;
			}
			if (String.Compare(strOldListName, Name, StringComparison.OrdinalIgnoreCase) == 0) {
				Name = strNewListName;
			}
		}

		#endregion

		#region Import/Export

		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
			// Only the TEXT print method adds a node, and the node carries this list's Name.
			// SetTreeViewNodes later consumes nodes in the same order.
			if (enumMethod == EPrintMethod.Enum.TEXT) {
				CCheckTreeViewNode oNode = this.ListPS.GetCheckTreeViewNode();
				oNode.Name = this.Name;
				colTreeViewNodes.Add(oNode);
			}
		}

		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce) {
			
			bool bWriteSettings = true;

			// When the print settings are unchecked, nothing is printed unless bForce is set.
			if (!this.ListPS.Checked && !bForce) {
				return;
			}

			// In question view, name and type are printed, and the logic only when the list-logic
			// key is also present. Otherwise a header section gives the parent name and the logic
			// label.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW)) {
				oFile.Label2("List Name");
				oFile.WriteLine(this.Name);
				oFile.Label2("Type");
				oFile.WriteLine("Constructed");
				if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_LIST_LOGIC)) {
					oFile.Label2("Logic");
					oFile.WriteLine("");
					oFile.WriteLine("");
				} else {
					bWriteSettings = false;
				}
			} else {
				oFile.Header3("List Name: " + this.Name);
				oFile.Label2("Type");
				oFile.WriteLine("Constructed");
				oFile.Label2("Parent List");
				oFile.WriteLine(this.Parent);
				oFile.ShortSeparator();
				oFile.Label1("Logic");
			}
			// This is false only in question view without the list-logic key; in that case the
			// script is not printed.
			if (bWriteSettings) {
				oFile.BRASATECScript(this.Script);
			}

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW)) {
				if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_LIST_LOGIC)) {
					oFile.WriteLine("");
					oFile.WriteLine("");
				}
				oFile.Label2("Parent List");
				// In question view the parent list is printed after the script. It is found
				// through the CListManager listener, and a missing parent prints "Undefined".
				IList oParent = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetParentListByName(this.Parent);
				if (oParent != null) {
					oFile.WriteLine(oParent.Name);
					IPrintStudy oListWithSettings = (IPrintStudy)oParent;
					// PS_LIST_NO_HEADER is present only for the nested call, so the caller's
					// settings come back as they were. The key must not already be there, because
					// Hashtable.Add throws on a duplicate key.
					dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_NO_HEADER, null);
					oListWithSettings.PrintToFile(oFile, dictSettings, true);
					dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_NO_HEADER);
				} else {
					oFile.ErrorText("Undefined");
					oFile.WriteLine("");
				}
			}
		}

		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
			bool bResult = false;
			if (enumMethod == EPrintMethod.Enum.TEXT) {
				// Takes the first node off the front of the collection, matching the order
				// GetTreeViewNodes produced. It returns true only when ListPS accepts the node.
				// Non-TEXT methods consume no node.
				CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				if (this.ListPS.SetCheckTreeViewNode(oNode)) {
					bResult = true;
				}
			}
			return bResult;
		}

		#endregion

		#region Programming

		public IQstItem GetQstObject(CSymbolTables oSymbolTables) {
			// Only the script goes through STP with the symbol tables; the parent name is stored
			// as it is.
			string strNewScript = ScriptMethods.STP(Script, oSymbolTables);
			CQstItemFactory oFactory = new CQstItemFactory();
			CQstObject oQstObject = new CQstObject();
			oQstObject.QstType = "CList";
			oQstObject.AddItem("parent", oFactory.GetNewString(Parent));
			oQstObject.AddItem("logic", oFactory.GetNewString(strNewScript));
			return oQstObject;
		}

		#endregion

		#region File Handling

		public override void Load(CStudyFile oStudyFile) {
			// The version line comes first. Version 1 needs the user's consent through
			// ShouldConvert, otherwise the load is cancelled with StudyConversionCancelException.
			// An unknown version throws with the current line number.
			int version = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> read;
			bool checkConversion = true;
			switch (version) {
			case 1:
				read = ReadStudyFileVersion1;
				break;
			case CurrentVersion:
				read = ReadStudyFileCurrentVersion;
				checkConversion = false;
				break;
			default:
				throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}
			if (checkConversion && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			read(oStudyFile);
		}

		/// <summary>
		/// The write order must match ReadStudyFileCurrentVersion: version, name, parent, script
		/// block, then print settings.
		/// </summary>
		public override void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(Parent);
			oStudyFile.Stream.WriteTextBlock(Script);
			ListPS.Save(oStudyFile);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			Name = oStudyFile.Stream.ReadLine();
			Parent = oStudyFile.Stream.ReadLine();
			Script = oStudyFile.Stream.ReadTextBlock();
			ListPS.Load(oStudyFile);
		}

		/// <summary>
		/// Version 1 has no print settings, so ListPS keeps the default created by the constructor.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
			Name = oStudyFile.Stream.ReadLine();
			Parent = oStudyFile.Stream.ReadLine();
			Script = oStudyFile.Stream.ReadTextBlock();
		}

		#endregion

		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy) {
		}

		/// <summary>
		/// A missing parent is logged at level 1 and a script failure at level 2. A checker
		/// warning, such as a MIRROR count mismatch, is logged at level 1 with the result's Value
		/// as its text.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, HashSet<string> oUsedLists) {
			const int error = 1;
			const int low_error = 2;
			string strListPreface = "List '" + this.Name + "' - ";
			if (oStudy.ListManager.GetParentListByName(this.Parent) == null) {
				oResults.Add(new CVerifyResult { ErrorLevel = error, ErrorMessage = strListPreface + "The parent list does not exist." });
			}

			CSSIParser oParser = new CSSIParser();
			// Each stage runs only if the one before it succeeded, so oParseResult holds the
			// result of the last stage that ran.
			CParseResult oParseResult = oParser.Parse(this.Script, oSymbolTables);
			if (oParseResult.Succeeded) {
				CTypeChecker oChecker = new CTypeChecker();
				oParseResult = oChecker.TypeCheck(oParser.IL, oSymbolTables);
				if (oParseResult.Succeeded) {
					CConstructedListChecker oConstructedListChecker = new CConstructedListChecker();
					oParseResult = oConstructedListChecker.CheckListScript(oParser.IL, Parent, Name);
				}
			}
			if (!oParseResult.Succeeded) {
				oResults.Add(new CVerifyResult { ErrorLevel = low_error, ErrorMessage = strListPreface + "List Instructions - " + oParseResult.ErrorMessage });
			}

			// The warning is checked even when a stage failed.
			if (oParseResult.Warning) {
				oResults.Add(new CVerifyResult { ErrorLevel = error, ErrorMessage = strListPreface + "List Instructions - " + oParseResult.Value });
			}
		}

		public override CConstructedList Clone() {
			// ListPS is cloned so the copy does not share print settings with this list.
			return new CConstructedList {
				Name = Name,
				Parent = Parent,
				Script = Script,
				ListPS = ListPS.Clone()
			};
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			// These keys must match the ones read in the serialization constructor below.
			info.AddValue("ListPS", ListPS);
			info.AddValue("Name", Name);
			info.AddValue("Parent", Parent);
			info.AddValue("Script", Script);
		}

		public CConstructedList() {
			ListPS = new CPrintSettings();
			Name = "";
			Parent = "";
			Script = "";
		}

		public CConstructedList(SerializationInfo info, StreamingContext context) {
			ListPS = (CPrintSettings)info.GetValue("ListPS", typeof(CPrintSettings));
			Name = info.GetString("Name");
			Parent = info.GetString("Parent");
			Script = info.GetString("Script");
		}
	}

}
