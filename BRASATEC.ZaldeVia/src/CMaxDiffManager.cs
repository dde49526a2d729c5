/*
 * Keeps the study's ordered list of MaxDiff exercises and ties it to the rest of the study. Load
 * reads a versioned block (versions 1 to 3, each later version appending one more field) and then
 * registers every exercise name with the name manager; Save always writes the current layout. As
 * an event listener it forwards each message to every exercise, then handles question renames and
 * deletions itself. Before list edits or question deletions that would invalidate existing design,
 * paper-and-pencil or package files, it asks the user through message boxes and may delete those
 * files. SetQuestions grows or shrinks the numbered questions named exerciseName_N, keeping page
 * breaks between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{

/// <summary>
/// Index accessors and name lookups all work on one list. ExerciseByName and RemoveByName act on
/// the first case-insensitive match, so exercise names are expected to be unique when case is
/// ignored.
/// </summary>
public class CMaxDiffManager : IExerciseManager, IEventListener, IPrintStudy, IManageExportSymbols, ITranslatable
{
	// Constants
	private const int	CurrentVersion			= 3;

	// Data members
	private List<CMaxDiffExercise>	m_aoExercises;
	/// <summary>
	/// Filled in by the event manager when Register runs and passed back by reference on
	/// Unregister. It is 0 until the manager is registered.
	/// </summary>
	private int						m_lEventListenerId;

	// IO methods

	public void Load(CStudyFile oStudyFile)
	{
		// The version line comes before every other field of the MaxDiff block.
		int lVersion = oStudyFile.Stream.ReadLineInt32();
		// An out-of-range version such as 0 or 4 throws, and the message reports the stream's
		// current line.
		if (lVersion < 1 || lVersion > CurrentVersion) {
			throw new Exception("Invalid study file version on line " + oStudyFile.Stream.Line + ".");
		}
		// Loading an older version needs ShouldConvert to agree. If it declines, the cancel
		// exception is thrown before any exercise is read, so the existing list stays as it was.
		if (lVersion != CurrentVersion && !oStudyFile.ShouldConvert()) {
			throw new StudyConversionCancelException("The study load has been canceled.");
		}
		switch (lVersion)
		{
		case CurrentVersion:
			ReadStudyFileCurrentVersion(oStudyFile);
			break;

		case 2:
			ReadStudyFileVersion2(oStudyFile);
			break;

		case 1:
			ReadStudyFileVersion1(oStudyFile);
			break;
		}
	}

	/// <summary>
	/// The field order here must match ReadStudyFileCurrentVersion exactly: version, count, each
	/// exercise, next id, print settings, accumulate flag.
	/// </summary>
	public void	Save(CStudyFile oStudyFile)
	{
		oStudyFile.Stream.WriteLine(CurrentVersion);
		oStudyFile.Stream.WriteLine(m_aoExercises.Count);
		foreach (var oExercise in m_aoExercises) {
			oExercise.Save(oStudyFile);
		}
		oStudyFile.Stream.WriteLine(NextExerciseId);
		MaxDiffPS.Save(oStudyFile);
		oStudyFile.Stream.WriteLine(AccumulateByItemNumbers);
	}

	/// <summary>
	/// Reads the version 3 layout, the only one that includes the trailing AccumulateByItemNumbers
	/// flag.
	/// </summary>
	private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
	{
		string		strErr		= "";
		int			lCount		= oStudyFile.Stream.ReadLineInt32();

		// The list is pre-filled with nulls so the loop can assign by index. A zero or negative
		// count gives an empty list, and the loop does not run.
		if (lCount > 0) {
			m_aoExercises = new List<CMaxDiffExercise>(new CMaxDiffExercise[lCount]);
		}
		else {
			m_aoExercises = new List<CMaxDiffExercise>();
		}
		for (int i = 0; i < lCount; i++) {
			m_aoExercises[i] = new CMaxDiffExercise();
			m_aoExercises[i].Load(oStudyFile);
		}
		NextExerciseId = oStudyFile.Stream.ReadLineInt32();
		MaxDiffPS.Load(oStudyFile);
		AccumulateByItemNumbers = oStudyFile.Stream.ReadLineBoolean();

		// Names are registered only after all exercises are read. If the name manager rejects a
		// name, loading aborts with its reason, and m_aoExercises has already been replaced by the
		// loaded list.
		CNameManager oNM = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
		foreach (CMaxDiffExercise oExercise in m_aoExercises) {
			if (!oNM.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strErr)) {
				throw new Exception("The MaxDiff exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strErr);
			}
		}
	}

	/// <summary>
	/// Same layout as version 3 but without the accumulate flag, so AccumulateByItemNumbers keeps
	/// its value from before Load (false on a new manager). A later Save writes it as version 3.
	/// </summary>
	private void ReadStudyFileVersion2(CStudyFile oStudyFile)
	{
		string		strErr		= "";
		int			lCount		= oStudyFile.Stream.ReadLineInt32();

		if (lCount > 0) {
			m_aoExercises = new List<CMaxDiffExercise>(new CMaxDiffExercise[lCount]);
		}
		else {
			m_aoExercises = new List<CMaxDiffExercise>();
		}
		for (int i = 0; i < lCount; i++) {
			m_aoExercises[i] = new CMaxDiffExercise();
			m_aoExercises[i].Load(oStudyFile);
		}
		NextExerciseId = oStudyFile.Stream.ReadLineInt32();
		MaxDiffPS.Load(oStudyFile);

		CNameManager oNM = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
		foreach (CMaxDiffExercise oExercise in m_aoExercises) {
			if (!oNM.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strErr)) {
				throw new Exception("The MaxDiff exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strErr);
			}
		}
	}

	/// <summary>
	/// Version 1 also lacks print settings, so MaxDiffPS keeps the object it had before Load, and
	/// only NextExerciseId follows the exercises.
	/// </summary>
	private void ReadStudyFileVersion1(CStudyFile oStudyFile)
	{
		string		strErr		= "";
		int			lCount		= oStudyFile.Stream.ReadLineInt32();

		if (lCount > 0) {
			m_aoExercises = new List<CMaxDiffExercise>(new CMaxDiffExercise[lCount]);
		}
		else {
			m_aoExercises = new List<CMaxDiffExercise>();
		}
		for (int i = 0; i < lCount; i++) {
			m_aoExercises[i] = new CMaxDiffExercise();
			m_aoExercises[i].Load(oStudyFile);
		}
		NextExerciseId = oStudyFile.Stream.ReadLineInt32();

		CNameManager oNM = (CNameManager) CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
		foreach (CMaxDiffExercise oExercise in m_aoExercises) {
			if (!oNM.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strErr)) {
				throw new Exception("The MaxDiff exercise name '" + oExercise.Name + "' is invalid for the following reason: \n\n" + strErr);
			}
		}
	}

	// IVerify methods

	public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
	{
		// Each exercise adds its own findings to oResults; with no exercises nothing is added.
		if (m_aoExercises.Count == 0) {
			return;
		}
		foreach (var oExercise in m_aoExercises) {
			oExercise.StudyVerify(oStudy, oSymbolTables, oResults);
		}
	}

	// IEventListener methods

	public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
	{
		// With no exercises, neither the exercises nor this manager react to any message,
		// including renames and deletions.
		if (m_aoExercises.Count == 0) {
			return;
		}
		// Exercises see the message before the manager changes its list, so on DELETE_QUESTIONS
		// they still exist while handling it.
		foreach (var oExercise in m_aoExercises) {
			oExercise.HandleActionMessage(enumMessage, varArgs);
		}
		switch (enumMessage) {
		case EEventMessage.Enum.RENAME_QUESTION:
			// varArgs[0] is the old question name and varArgs[1] the new one.
			HandleRenameQuestion(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
			break;

		case EEventMessage.Enum.DELETE_QUESTIONS:
			// The list holds flat pairs: question type at even indices and question name at the
			// following odd index. Pairs that resolve to the same exercise name are handled once,
			// through exerciseNames.
			ArrayList	oList = (ArrayList) varArgs[0];
			CNameManager nameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
			HashSet<string>	exerciseNames = new HashSet<string>();
			for (int i = 0; i < oList.Count; i += 2) {
				if (Convert.ToInt32(oList[i]) == (int)EQuestionType.Enum.MAXDIFF) {
					string exerciseName = GlobalMethods.ExerciseNameFromQName(Convert.ToString(oList[i + 1]));
					if (exerciseNames.Contains(exerciseName) == false) {
						// Setting the count to 0 first removes the exercise's numbered questions.
						// This must come before RemoveByName, because SetQuestions looks the
						// exercise up by name to renew its design ID. Afterwards the name is
						// released from the name manager.
						SetQuestions(exerciseName, 0, -1);
						RemoveByName(exerciseName);
						nameManager.RemoveName(exerciseName);
						exerciseNames.Add(exerciseName);
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Setting bCancel to true vetoes the pending change. List messages first get one confirmation
	/// listing the affected exercises; exercises whose design would be invalidated then go through
	/// AllowInvalidateDesignFile, one at a time.
	/// </summary>
	public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
	{
		if (m_aoExercises.Count == 0) {
			return;
		}

		switch (enumMessage) {
		case EEventMessage.Enum.DELETE_LISTS:
		case EEventMessage.Enum.ADD_LIST_ITEMS:
		case EEventMessage.Enum.DELETE_LIST_ITEMS:
		case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
		case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
		case EEventMessage.Enum.CHANGE_PARENT_LIST:
			// Collects the names of exercises that report this list change affects them, so the
			// user is asked once about all of them.
			List<String> names = m_aoExercises.Where(
					exercise => exercise.DoesMessageInvalidate(enumMessage, varArgs))
				.Select(exercise => exercise.Name).ToList();
			if (names.Count > 0) {
				switch (enumMessage) {
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					QueryAddListItems(names, ref bCancel);
					break;

				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					QueryDeleteListItems(names, ref bCancel);
					break;

				case EEventMessage.Enum.DELETE_LISTS:
					QueryDeleteLists(names, ref bCancel);
					break;

				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					QueryMoveListItems(names, ref bCancel);
					break;

				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					QueryChangeParentList(names, ref bCancel);
					break;
				}
				if (bCancel) {
					return;
				}
			}
			// Any stops at the first refusal. Files for exercises checked before it may already
			// have been deleted by AllowInvalidateDesignFile.
			if (m_aoExercises.Where(exercise => exercise.DoesMessageInvalidateDesign(enumMessage, varArgs))
					.Any(exercise => !AllowInvalidateDesignFile(exercise))) {
				bCancel = true;
				return;
			}
			break;

		case EEventMessage.Enum.DELETE_QUESTIONS:
			QueryDeleteQuestions((ArrayList)varArgs[0], ref bCancel);
			break;
		}

		// Exercises receive the query only if nothing above vetoed it, and the first exercise that
		// sets bCancel stops the rest.
		if (bCancel == false) {
			foreach (var oExercise in m_aoExercises) {
				oExercise.HandleQueryMessage(enumMessage, ref bCancel, strError, varArgs);
				if (bCancel) {
					return;
				}
			}
		}
	}

	// Behaviors

	public void	Register()
	{
		// Messages reach ActionMessage and QueryMessage only after this call; the listener id
		// returned here is needed later by Unregister.
		CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
	}

	public void	Unregister()
	{
		CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
	}

	// Helpers methods

	private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
	{
		// Only a question whose name matches an exercise, ignoring case, has any effect here.
		CMaxDiffExercise oExercise = ExerciseByName(strOldQuestionName);
		if (oExercise != null) {
			oExercise.Name = strNewQuestionName;

            CQuestionManager oQM = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            // Raises one rename per numbered question, for example renaming Ex to Fx with 3 sets
            // gives Ex_1 to Fx_1, Ex_2 to Fx_2 and Ex_3 to Fx_3. The exercise is renamed first, so
            // these nested messages no longer match it.
            int numSets = oQM.GetNumQuestionsWithPrefix(strOldQuestionName + "_");
			for(int i = 1; i<= numSets; i++)
				CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new Object[] { strOldQuestionName + "_" + i.ToString(), strNewQuestionName + "_" + i.ToString() });
		}
	}

	/// <summary>
	/// Builds the description, a blank line, one exercise name per line, a blank line and the
	/// question. "No" sets bCancel; "Yes" leaves it as it was and never resets it to false.
	/// </summary>
	private void	QueryUser(string strDescription, string strQuestionForUser, IList<string> oExerciseNames, ref bool bCancel)
	{
		StringBuilder strB = new StringBuilder(strDescription + Environment.NewLine + Environment.NewLine);
		foreach(string strName in oExerciseNames)
		{
			strB.AppendLine(strName);
		}

		strB.Append(Environment.NewLine + strQuestionForUser);

		if (MessageBox.Show(strB.ToString(), "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			bCancel = true;
	}
    private void QueryAddListItems(IList<string> oExerciseNames, ref bool bCancel) {
        QueryUser("The following MaxDiff exercises are using the list to which the item will be added:", "Are you sure you want to add the list member(s)?", oExerciseNames, ref bCancel);
	}

    private void QueryChangeParentList(IList<string> oExerciseNames, ref bool bCancel) {
        QueryUser("The following MaxDiff exercises use the constructed list whose parent is about to be changed:", "Are you sure you want to change the parent list?", oExerciseNames, ref bCancel);
	}

    private void QueryDeleteListItems(IList<string> oExerciseNames, ref bool bCancel) {
        QueryUser("The following MaxDiff exercises are using one or more of the list members that are about to be deleted:", "Are you sure you want to delete the specified list members?", oExerciseNames, ref bCancel);
	}

    private void QueryDeleteLists(IList<string> oExerciseNames, ref bool bCancel) {
        QueryUser("The following MaxDiff exercises are using one or more of the lists that are about to be deleted:", "Are you sure you want to delete the specified lists?", oExerciseNames, ref bCancel);
	}

	/// <summary>
	/// Uses the same type/name pair layout as ActionMessage. It asks once per distinct MaxDiff
	/// exercise, and the first "No" cancels at once.
	/// </summary>
	private void	QueryDeleteQuestions(ArrayList colQuestTypeName, ref bool bCancel)
	{
		HashSet<string> exercisesNames = new HashSet<string>();

		for (int i = 0; i < colQuestTypeName.Count; i += 2) {
			EQuestionType.Enum enumQuestType = (EQuestionType.Enum) Convert.ToInt32(colQuestTypeName[i]);
			if (enumQuestType != EQuestionType.Enum.MAXDIFF) {
				continue;
			} 
			
			string strName = GlobalMethods.ExerciseNameFromQName(Convert.ToString(colQuestTypeName[i + 1]));
			if (exercisesNames.Contains(strName) == false) {
				// The display name of the MaxDiff question type, used in the warning text.
				string name = EQuestionType.EnumToString(enumQuestType);
				if (MessageBox.Show(name + " questions should be removed individually by editing the " + name + " question and modifying the design settings.  If you delete one " + name + " question in a MaxDiff exercise you must delete the entire exercise, including ALL associated " + name + " questions.\n\nAre you sure you want to continue and delete the " + strName + " exercise?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
					bCancel = true;
					return;
				}
				
				exercisesNames.Add(strName);
			}
		}

		// Every exercise the user agreed to delete must also pass the file-invalidation check. A
		// refusal cancels the whole deletion.
		if(exercisesNames.Select(ExerciseByName).Any(oExercise => !AllowInvalidateDesignFile(oExercise)))
		{
			bCancel = true;
			return;
		}
	}

    private void QueryMoveListItems(IList<string> oExerciseNames, ref bool bCancel) {
        QueryUser("The following MaxDiff exercises are using one or more of the list members that are about to be moved:", "Are you sure you want to move the specified list members?", oExerciseNames, ref bCancel);
	}

	// Properties

	int IExerciseManager.Count 
	{ 
		// The explicit interface members forward to the public ones, which return the concrete
		// CMaxDiffExercise type.
		get { return this.Count; } 
	}
	IExercise IExerciseManager.GetExercise(int lIndex)
	{
		return this.GetExercise(lIndex);
	}

	public int			Count 
	{ 
		get { return m_aoExercises.Count; } 
	}
	public CMaxDiffExercise	GetExercise(int lIndex)
	{
		return m_aoExercises[lIndex];
	}
	public void			SetExercise(int lIndex, CMaxDiffExercise value)
	{
		m_aoExercises[lIndex] = value;
	}
	public CPrintSettings	MaxDiffPS { get; set; }
	/// <summary>
	/// The getter is private, so outside code can read the counter only through GetNextExerciseId,
	/// which also advances it.
	/// </summary>
	public int			NextExerciseId { private get; set; }
	public bool			AccumulateByItemNumbers { get; set; }

	IExercise IExerciseManager.ExerciseByName(string strExerciseName)
	{
		return this.ExerciseByName(strExerciseName);
	}

	// IPrintStudy methods

	public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
	{
		// Only text printing with at least one exercise produces a node. It is a single "MaxDiff
		// Section" node whose children are filled by the exercises.
		if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0) {
			var oNode = MaxDiffPS.GetCheckTreeViewNode();
			oNode.Name = "MaxDiff Section";
			colTreeViewNodes.Add(oNode);
			foreach (var oExercise in m_aoExercises) {
				oExercise.GetTreeViewNodes(oNode.Children, enumMethod);
			}
		}
	}

	public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
	{
		// The section is skipped when unchecked unless printing is forced, and the header is
		// written only when there are exercises.
		if (!MaxDiffPS.Checked && !bForce) {
			return;
		}
		if (m_aoExercises.Count > 0) {
			oFile.Header1("MaxDiff Section");
			foreach (var exercise in m_aoExercises) {
				exercise.PrintToFile(oFile, dictSettings, bForce);
			}
		}
	}

	/// <summary>
	/// This must consume nodes under the same condition and in the same order as GetTreeViewNodes
	/// produced them: it takes and removes the first node, then hands its children to the
	/// exercises. It returns true if the section or any exercise is checked.
	/// </summary>
	public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
	{
		bool	bChecked	= false;

		if (enumMethod == EPrintMethod.Enum.TEXT && m_aoExercises.Count > 0) {
			var oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);
			if (MaxDiffPS.SetCheckTreeViewNode(oNode)) {
				bChecked = true;
			}
			foreach (var oExercise in m_aoExercises) {
				// The loop does not stop at the first true, so every exercise gets its nodes
				// applied.
				if (oExercise.SetTreeViewNodes(oNode.Children, enumMethod)) {
					bChecked = true;
				}
			}
		}
		return bChecked;
	}

	// IManageExportSymbols methods

	public void GetFriendlyItems(List<string> oItems)
	{
	}

	public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
	{
		foreach (CMaxDiffExercise oExercise in m_aoExercises) {
			oExercise.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
		}
	}

	public void GetAllSymbolNames(List<string> oNames)
	{
	}

	/// <summary>
	/// This is static and reads the exercises of the global study's manager, not of this instance.
	/// The match is exact and case-sensitive. For example, "* MaxDiff Version Ex" becomes
	/// sys_MXDVersion_Ex and sys_MXDDesignID_Ex. On no match, oResult is null.
	/// </summary>
	public static bool TryConvertFriendlySymbol(string strFriendlyName, out List<string> oResult)
	{
		oResult = null;
		foreach (CMaxDiffExercise oExercise in CGlobalVariables.Singleton.Study.MaxDiffManager.m_aoExercises) {
			if (strFriendlyName == "* MaxDiff Version " + oExercise.Name) {
				oResult = new List<string>() { "sys_MXDVersion_" + oExercise.Name, "sys_MXDDesignID_" + oExercise.Name };
				return true;
			}
		}
		return false;
	}

	// Operations

	public void	Add(CMaxDiffExercise oExercise)
	{
		Insert(oExercise, m_aoExercises.Count);
	}

	/// <summary>
	/// Checks three kinds of files in order: the design file (study path, backslash, study name
	/// plus the exercise's suffix), the exercise's paper-and-pencil files, and the package files.
	/// For each kind that exists the user is asked. "No" returns false at once, while "Yes" deletes
	/// that kind immediately, so a later "No" leaves earlier deletions in place. It returns true
	/// when nothing exists or every prompt was confirmed.
	/// </summary>
	public bool AllowInvalidateDesignFile(CMaxDiffExercise oExercise)
	{
		String strDesignFilePath = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + oExercise.DesignFileNameSuffix;
		//If we have a design file, we ask the user permission to delete it...
		if (System.IO.File.Exists(strDesignFilePath))
		{
			if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate the current MaxDiff design file for the MaxDiff exercise named '" + oExercise.Name + "'.  If you are currently fielding your survey or have already collected data using this design, we recommend that you NOT make this change.\n\nWould you like to continue and delete the design file for the MaxDiff exercise named '" + oExercise.Name + "'?", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.No)
				return false;
			else
				System.IO.File.Delete(strDesignFilePath);
		}
		if (GlobalMethods.PaperAndPencilFilesExist(oExercise.Name))
		{
			if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate your current MaxDiff Paper-and-Pencil files for the exercise '" + oExercise.Name + "'.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you proceed with this change your current Paper-and-Pencil files will be deleted and any data that may have been collected with the current Paper-and-Pencil files will not be valid!\n\nWould you like to continue and delete all Paper-and-Pencil files for the exercise '" + oExercise.Name + "'?", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.No)
				return false;
			else
				GlobalMethods.DeletePaperAndPencilFiles(oExercise.Name);
		}
		if (GlobalMethods.CapiPackageFilesExist())
		{
			if (System.Windows.Forms.MessageBox.Show("Making this change will invalidate your current CAPI Package Files.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you proceed with this change your current CAPI Package Files will be deleted and any data that may have been collected with the current CAPI Package Files will not be valid!\n\nWould you like to continue and delete all CAPI Package Files?", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.No)
				return false;
			else
				GlobalMethods.DeleteCapiPackageFiles();
		}
		return true;
	}

	public bool AllowListChange(CMaxDiffExercise oExercise)
	{
		// Ask the user for permission if a design file will be invalidated.  Also, delete files.
		return AllowInvalidateDesignFile(oExercise);
	}

	public bool AllowSetDesignParams(CMaxDiffExercise oExercise, CMaxDiffDesignParams oDesignParams)
	{
		// Compare the new design params to the current, and if they are not equal ask permission to invalidate
		//		the design file.
		if (!oExercise.DesignParams.Equals(oDesignParams) && !AllowInvalidateDesignFile(oExercise)) {
			return false;
		}
		return true;
	}

	public bool AllowSetNumQuestions(CMaxDiffExercise oExercise, int lNewNumQuestions)
	{
		// Ask the user for permission if a design file will be invalidated.  Also, delete files.
		CQuestionManager oQM = (CQuestionManager) CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
		// Compares the current number of questions named Name_N with the requested count; an
		// unchanged count never prompts.
		if (oQM.GetNumQuestionsWithPrefix(oExercise.Name + "_") != lNewNumQuestions && !AllowInvalidateDesignFile(oExercise))
			return false;
		return true;
	}

	/// <summary>
	/// Returns the current value and then advances it. For example, with 1 stored it returns 1 and
	/// leaves 2. Nothing checks whether the id is already in use.
	/// </summary>
	public int GetNextExerciseId()
	{
		int lNextExceriseId = NextExerciseId;
		NextExerciseId++;
		return lNextExceriseId;
	}

	public CMaxDiffManager Clone()
	{
		// The clone starts unregistered with listener id 0 until Register is called on it. It gets
		// cloned exercises and print settings, and copies NextExerciseId, so it hands out the same
		// next id as this manager.
		CMaxDiffManager	oManager = new CMaxDiffManager();

		foreach (CMaxDiffExercise t in m_aoExercises)
		{
			oManager.Add(t.Clone());
		}
		// AccumulateByItemNumbers is copied, so the clone keeps the original's setting.
		oManager.AccumulateByItemNumbers = AccumulateByItemNumbers;
		oManager.NextExerciseId = NextExerciseId;
		oManager.MaxDiffPS = MaxDiffPS.Clone();
		return oManager;
	}

	public CMaxDiffExercise ExerciseById(int lExerciseId)
	{
		// Returns null when no exercise has that id.
		return m_aoExercises.Find(x => (x.ExerciseId == lExerciseId));
	}

	public CMaxDiffExercise ExerciseByKey(string strExerciseKey)
	{
        // Unlike ExerciseByName, the key match is case-sensitive.
        return m_aoExercises.Find(x => (x.ExerciseKey.Equals(strExerciseKey)));
	}

	public CMaxDiffExercise ExerciseByName(string strExercise)
	{
        return m_aoExercises.Find(x => (x.Name.Equals(strExercise, StringComparison.OrdinalIgnoreCase)));
	}

	public CMaxDiffExercise ExerciseByQName(string strQName)
	{
		return ExerciseByName(GlobalMethods.ExerciseNameFromQName(strQName));
	}
    
	public int	GetNumSetsById(int lExerciseId)
	{
		CQuestionManager oQM = (CQuestionManager) CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
		// lExerciseId must belong to an exercise in the list, because the lookup result is
		// dereferenced directly.
		string strName = ExerciseById(lExerciseId).Name;
		return oQM.GetNumQuestionsWithPrefix(strName + "_");
	}

	public void Insert(CMaxDiffExercise oExercise, int lIndex)
	{
		// lIndex may range from 0 to Count, where Count appends; that is what Add uses.
		m_aoExercises.Insert(lIndex, oExercise);
	}

	public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
	{
		foreach (var oExercise in m_aoExercises) {
			oExercise.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
		}
	}

	public void	Remove(int lIndex)
	{
		m_aoExercises.RemoveAt(lIndex);
	}

	public void RemoveByExerciseId(int lId)
	{
		// An unknown id is ignored.
		int lIndex = m_aoExercises.FindIndex(x => (x.ExerciseId == lId));
		if (lIndex > -1) {
			m_aoExercises.RemoveAt(lIndex);
		}
	}

	public void RemoveByName(string strName)
	{
        int lIndex = m_aoExercises.FindIndex(x => (x.Name.Equals(strName, StringComparison.OrdinalIgnoreCase)));
		if (lIndex > -1) {
			m_aoExercises.RemoveAt(lIndex);
		}
	}

	public void	RemoveAll()
	{
		m_aoExercises.Clear();
	}

	/// <summary>
	/// Brings the number of questions named strExerciseName_N to lNumQuestions. lPreferredIdx is
	/// used only when no numbered questions exist yet. Whenever the count changes, the exercise
	/// must exist, because its design ID is renewed.
	/// </summary>
	public void SetQuestions(string strExerciseName, int lNumQuestions, int lPreferredIdx)
	{
		CQuestion		oQuestion = null;
		int				lIdx = 0;
		string			oldName = "";
		string			strNewName = "";

		CQuestionManager oQM = (CQuestionManager) CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
		CNameManager oNM = (CNameManager) CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
		int lNumExistingQuestions = oQM.GetNumQuestionsWithPrefix(strExerciseName + "_");

		// New questions are numbered after the current highest number and inserted after that
		// question. For example, with Ex_1 to Ex_3 and a target of 5, it inserts Ex_4 and Ex_5
		// after Ex_3.
		if (lNumQuestions > lNumExistingQuestions) {
			// Increase the number of questions by adding blank ones
			int lQNo = oQM.GetMaxQuestionNumFromPrefix(strExerciseName + "_");
			int lInsertIndex;
			if (lQNo > 0) {
				lInsertIndex = oQM.GetQuestionIndex(strExerciseName + "_" + lQNo) + 1;	// + 1 because we want to insert after this index
			}
			else {
				// No numbered questions exist yet (lQNo is 0), so insertion starts at
				// lPreferredIdx, and the increment below makes numbering start at 1.
				lInsertIndex = lPreferredIdx;
			}
			lQNo++;
			int lNumQToAdd = lNumQuestions - lNumExistingQuestions;
			for (int i = 0; i < lNumQToAdd; i++) {
				// Each new MaxDiff question gets a page break before it unless it goes at index 0
				// or follows a page break already. Page-break names come from the name manager,
				// based on "PageBreak".
				if (lInsertIndex != 0 && oQM[lInsertIndex - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK) {		// don't check against size of array because we want to insert page breaks
					oNM.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref oldName, ref strNewName);
					oQuestion = new CQuestion();
					oQuestion.Name = strNewName;
					oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
					oQM.Insert(oQuestion, lInsertIndex);
					lInsertIndex++;
				}
				oQuestion = new CMaxDiffQuestion();
				oQuestion.Name = strExerciseName + "_" + (lQNo + i);
				oQuestion.QuestionType = EQuestionType.Enum.MAXDIFF;
				oQM.Insert(oQuestion, lInsertIndex);
				lInsertIndex++;
			}
			// A trailing page break is added only when another question follows that is not
			// already a page break. Nothing is added at the end of the list.
			if (lInsertIndex < oQM.Count && oQM[lInsertIndex].QuestionType != EQuestionType.Enum.PAGE_BREAK) {
				oNM.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref oldName, ref strNewName);
				oQuestion = new CQuestion();
				oQuestion.Name = strNewName;
				oQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
				oQM.Insert(oQuestion, lInsertIndex);
			}
			// A changed question count needs a new design, so the design ID is renewed.
			ExerciseByName(strExerciseName).DesignParams.NewDesignID();
		}
		else if (lNumQuestions < lNumExistingQuestions) {
			// Decrease the number of questions by deleting existing ones
			while (oQM.GetNumQuestionsWithPrefix(strExerciseName + "_") > lNumQuestions) {
				lIdx = oQM.GetMaxQuestionNumFromPrefix(strExerciseName + "_");
				string strQName = strExerciseName + "_" + lIdx;
				oQM.RemoveIncludingPageBreak(oQM.GetQuestionIndex(strQName));
				var args = new ArrayList();
				args.Add(EQuestionType.Enum.MAXDIFF);
				args.Add(strQName);
				((IEventListener)oQM).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[]{ args });
			}
			ExerciseByName(strExerciseName).DesignParams.NewDesignID();	// force a design refresh
		}
	}

	// IMPLEMENT ITranslatable INTERFACE

	public void	LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
	{
		// Translation loading and saving are simply forwarded to each exercise in list order.
		foreach (var oExercise in m_aoExercises) {
			oExercise.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
		}
	}

	public void	SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
	{
		foreach (var oExercise in m_aoExercises) {
			oExercise.SaveToLangFile(oLangFile, oCallback, strPrefix);
		}
	}

	// Construction and disposition

	public CMaxDiffManager()
	{
		m_lEventListenerId = 0;
		m_aoExercises = new List<CMaxDiffExercise>();
		// Exercise ids handed out by GetNextExerciseId start at 1.
		this.NextExerciseId = 1;
		MaxDiffPS = new CPrintSettings();
		AccumulateByItemNumbers = false;
	}

	~CMaxDiffManager()
	{
		RemoveAll();
	}
}
}
