/*
 * Hosts the study window: a menu bar and a tree view that lists the study's sections. The
 * constructor makes the form a child of the application form held by CGlobalVariables and shows it
 * at once. After Register, the form receives event-manager messages: study creation, study
 * renaming and license updates change the caption or license state and then refresh the menus
 * through UpdateMenuStatus. UpdateTreeView adds and relabels the tree nodes from the current study
 * and license. Nodes are named by the constant keys at the end of the class, and each exercise
 * node is named by a key prefix plus its ExerciseKey. The public MenuClick_ methods let other code
 * start the same handlers a menu click would. GetRecentMenuItem and RecentMenuSeparator expose the
 * recent-file menu slots.
 */
using System;
using System.Windows.Forms;

using BRASATEC;
using FarPoint.Win.Spread;
using BRASATEC.Forms;

namespace BRASATEC.ZaldeVia
{
  public partial class frmStudy : System.Windows.Forms.Form, IEventListener, IRecentlyUsedMenu
  {
    public System.Windows.Forms.ToolStripMenuItem mnuFileNewStudy;
    public System.Windows.Forms.ToolStripMenuItem mnuFileOpenStudy;
    public System.Windows.Forms.ToolStripMenuItem mnuFileCloseStudy;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash1;
    public System.Windows.Forms.ToolStripMenuItem mnuFileSaveAs;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRenameStudy;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash2;
    public System.Windows.Forms.ToolStripMenuItem mnuFileStudyNotes;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash6;
    public System.Windows.Forms.ToolStripMenuItem mnuFilePrintStudy;
    public System.Windows.Forms.ToolStripSeparator mnuFileDashTranslation;
    public System.Windows.Forms.ToolStripMenuItem mnuFileTranslationExport;
    public System.Windows.Forms.ToolStripMenuItem mnuFileTranslationImport;
    public System.Windows.Forms.ToolStripMenuItem mnuFileTranslation;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash3;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash8;
    public System.Windows.Forms.ToolStripMenuItem mnuFileZaldeViaSettings;
    /// <summary>
    /// The separator that RecentMenuSeparator returns, placed above the recent-file entries.
    /// </summary>
    public System.Windows.Forms.ToolStripSeparator mnuFileDash4;
    /// <summary>
    /// Recent-file slots 1 to 4. GetRecentMenuItem maps indexes 0 to 3 to these items.
    /// </summary>
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent1;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent2;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent3;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent4;
    /// <summary>
    /// The overflow entry for recent files. GetRecentMenuItem returns it for index -1.
    /// </summary>
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecentMore;
    public System.Windows.Forms.ToolStripSeparator mnuFileDash5;
    public System.Windows.Forms.ToolStripMenuItem mnuFileExit;
    public System.Windows.Forms.ToolStripMenuItem mnuFile;
    public System.Windows.Forms.ToolStripMenuItem mnuComposeWriteQuestionnaire;
    public System.Windows.Forms.ToolStripMenuItem mnuComposeSurveySettings;
    public System.Windows.Forms.ToolStripMenuItem mnuComposeLists;
    public System.Windows.Forms.ToolStripMenuItem mnuComposeQASettings;
    public System.Windows.Forms.ToolStripMenuItem mnuComposeVerify;
    public System.Windows.Forms.ToolStripMenuItem mnuComposePreview;
    public System.Windows.Forms.ToolStripMenuItem mnuCompose;
    public System.Windows.Forms.ToolStripMenuItem mnuTestTestSurvey;
    public System.Windows.Forms.ToolStripMenuItem mnuTestTestSurveyWithOptions;
    public System.Windows.Forms.ToolStripMenuItem mnuTestAdminModule;
    public System.Windows.Forms.ToolStripMenuItem mnuTestDownloadData;
    public System.Windows.Forms.ToolStripMenuItem mnuTestReset;
    public System.Windows.Forms.ToolStripSeparator mnuTestSettingsSeparator;
    public System.Windows.Forms.ToolStripMenuItem mnuTestSettings;
    public System.Windows.Forms.ToolStripMenuItem mnuTest;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldUploadSurvey;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldManualUpload;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldAdminModule;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldMakeCAPI;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldAccumulateCapiData;
    public System.Windows.Forms.ToolStripSeparator mnuFieldSeparator01;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldCreatePnpInterviews;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldCreateAccumulatedDataTemplateFile;
    public System.Windows.Forms.ToolStripMenuItem mnuFieldAccumulatePnpData;
    public System.Windows.Forms.ToolStripMenuItem mnuField;
    public System.Windows.Forms.ToolStripSeparator mnuAnalysisSeparatorAca;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcaHb;
    public System.Windows.Forms.ToolStripSeparator mnuAnalysisSeparatorAcbc;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcbcCountsReport;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcbcHb;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcbcNoneThreshold;
    public System.Windows.Forms.ToolStripSeparator mnuAnalysisSeparatorCva;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCvaHb;
    public System.Windows.Forms.ToolStripSeparator mnuAnalysisSeparatorMaxDiff;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffCounts;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffScoresHB;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysis;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpContents;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpWhatsNew;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpManual;
    public System.Windows.Forms.ToolStripSeparator mnuHelpDash1;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpAcademicRestriction;
    public System.Windows.Forms.ToolStripSeparator mnuHelpDash2;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpCheckForNewerVersion;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesCIW;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesACA;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesACBC;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesCBC;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesCVA;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamplesMaxDiff;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpSamples;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpOnlineGettingStarted;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpACBCTutorial;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpCBCTutorial;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpCVATutorial;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpMaxDiffTutorial;
    public System.Windows.Forms.ToolStripSeparator mnuHelpDash4;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
    public System.Windows.Forms.ToolStripMenuItem mnuHelp;
    public System.Windows.Forms.MenuStrip MainMenu1;
    /// <summary>
    /// The study tree. UpdateTreeView fills and updates it, and finds nodes by their Name key, not
    /// by their visible Text.
    /// </summary>
    public System.Windows.Forms.TreeView tvStudy;
    public System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

    #region Private variables
    /// <summary>
    /// Listener id written by EventManager.RegisterAsListener through a ref argument. Unregister
    /// passes the same field back, so Register must run before Unregister.
    /// </summary>
    private int m_lEventListenerId;
    private int m_lRecentlyUsedMenuID;
    #endregion

    public System.Windows.Forms.ToolStripMenuItem mnuFileDataManagement;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisSettingsFilters;
    public System.Windows.Forms.ToolStripSeparator mnuAnalysisSeparatorCbc;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCbcCountsReport;
    /// <summary>
    /// Private, unlike most menu items here. Outside code reaches its handler only through
    /// MenuClick_FieldGetData.
    /// </summary>
    private System.Windows.Forms.ToolStripMenuItem mnuGetData;
    internal System.Windows.Forms.ToolStripMenuItem mnuAnalysisCbcHb;
    internal System.Windows.Forms.ToolStripMenuItem mnuAnalysisSettingsSegments;
    internal System.Windows.Forms.ToolStripMenuItem mnuTestGenerateData;
    internal System.Windows.Forms.ToolStripMenuItem mnuFieldGenerateData;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisACAOtherMethods;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcaOls;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisACBCOtherMethods;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisAcbcMonoReg;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCBCOtherMethods;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCbcLogit;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCbcLatentClass;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCVAOtherMethods;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCvaOls;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCvaMonoReg;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffOtherMethods;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffScoresLogit;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffScoresLatentClass;
    public System.Windows.Forms.ToolStripSeparator separatorOnline;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisOnlineSimulator;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisMaxDiffAnalyzer;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpTutorial;
    public System.Windows.Forms.ToolStripMenuItem mnuHelpACATutorial;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisACBCInteractionSearchTool;
    /// <summary>
    /// Recent-file slots 5 to 10. They complete the ten indexes, 0 to 9, that GetRecentMenuItem
    /// covers.
    /// </summary>
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent5;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent6;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent7;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent8;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent9;
    public System.Windows.Forms.ToolStripMenuItem mnuFileRecent10;
    public System.Windows.Forms.ToolStripMenuItem mnuAnalysisCBCInteractionSearchTool;

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public frmStudy()
    {
      //
      // Required for Designer support
      //
      InitializeComponent();

      // Set parent form
      this.MdiParent = CGlobalVariables.Singleton.FrmApp;

      // Show this form
      this.Show();
    }
    #endregion

    #region IRecentlyUsedMenu Implementation

    /// <summary>
    /// Turns a zero-based recent-file index into its menu item: 0 to 9 give mnuFileRecent1 to
    /// mnuFileRecent10, and -1 gives the overflow item. For example, index 4 returns
    /// mnuFileRecent5. Any other value, such as 10 or -2, matches no case and returns null, so
    /// callers must check the result.
    /// </summary>
    public ToolStripMenuItem GetRecentMenuItem(int lIndex)
    {
      ToolStripMenuItem menuItem = null;

      switch (lIndex)
      {
        case 0:
          menuItem = mnuFileRecent1;
          break;
        case 1:
          menuItem = mnuFileRecent2;
          break;
        case 2:
          menuItem = mnuFileRecent3;
          break;
        case 3:
          menuItem = mnuFileRecent4;
          break;
        case 4:
          menuItem = mnuFileRecent5;
          break;
        case 5:
          menuItem = mnuFileRecent6;
          break;
        case 6:
          menuItem = mnuFileRecent7;
          break;
        case 7:
          menuItem = mnuFileRecent8;
          break;
        case 8:
          menuItem = mnuFileRecent9;
          break;
        case 9:
          menuItem = mnuFileRecent10;
          break;
        // -1 is a sentinel value that selects the overflow entry, not one of the numbered slots.
        case -1: // moremenu
          menuItem = mnuFileRecentMore;
          break;
      }

      // Still null if no case matched.
      return menuItem;
    }

    /// <summary>
    /// The separator for the recent-file block, taken from the designer field mnuFileDash4.
    /// </summary>
    public ToolStripSeparator RecentMenuSeparator
    {
      get
      {
        return mnuFileDash4;
      }
    }
    #endregion

    #region IEventListener Implementation
    /// <summary>
    /// Handles broadcast messages from the event manager. The two study messages read the new
    /// caption from the second argument, varArgs[1], so senders must pass at least two arguments.
    /// Every handled message ends with UpdateMenuStatus, so menu enabling follows the new study or
    /// license state.
    /// </summary>
    public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
    {
      switch (enumMessage)
      {

        // A new study and a renamed study are handled the same way: the caption becomes the second
        // argument turned into a string.
        case EEventMessage.Enum.NEW_STUDY:
          this.Text = Convert.ToString(varArgs[1]);
          UpdateMenuStatus();
          break;

        case EEventMessage.Enum.NEW_STUDY_NAME:
          this.Text = Convert.ToString(varArgs[1]);
          UpdateMenuStatus();
          break;

        // License data is handled first, so that UpdateMenuStatus then sees the new license state.
        case EEventMessage.Enum.UPDATED_LICENSE_INFO:
          HandleUpdatedLicenseInfo();
          UpdateMenuStatus();
          break;


        // This form ignores all other messages.
        default:
          break;
      }
    }

    /// <summary>
    /// Never vetoes: bCancel and strError are left as the caller set them, so this form never
    /// blocks a queried action.
    /// </summary>
    public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
    {
      // no querying
    }

    #endregion


    #region Public functions
    // Register this object as event listener
    public void Register()
    {
      // Stores the id the manager assigns, which Unregister needs later.
      CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
    }

    // Unregister this object as event listener
    public void Unregister()
    {
      // Uses the id from Register. The manager receives it by ref.
      CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
    }

    /// <summary>
    /// Makes sure the study node has its Study Notes, Questions, Lists and access-settings
    /// children, plus an Exercises child when any exercise exists. It also sets their labels on
    /// every call, so calling it again both fills and refreshes the tree. lNumQuestions is the used
    /// count shown in the Questions label, and -1 shows "Exceeded" in place of a number.
    /// </summary>
    public void UpdateTreeView(int lNumQuestions)
    {
      // Load/update Study Notes node
      TreeNode tnNode = GetChildNode(GetStudyNode(), m_strStudyNotesKey);
      // A missing node is created the first time. Later calls reuse the node that has the same
      // key.
      if (tnNode == null)
      {
        tnNode = this.InsertNewNode(m_strStudyNotesKey);
      }
      // The label is set on every call, not only when the node is created.
      tnNode.Text = "Study Notes";

      // Load/update Questions node
      tnNode = GetChildNode(GetStudyNode(), m_strQuestionsKey);
      if (tnNode == null)
      {
        tnNode = InsertNewNode(m_strQuestionsKey);
      }

      // -1 is treated as a marker, not a count. For example, 12 shows "12" and -1 shows
      // "Exceeded".
      string lNumQuestionsMessage = lNumQuestions == -1 ? "Exceeded" : lNumQuestions.ToString();
      // With the unlimited license flag the limit reads "Unlimited". Otherwise it is the numeric
      // CiwSize.
      if (CGlobalVariables.Singleton.LicenseManager.IsCiWUnlimited == true)
      {
        tnNode.Text = "Questions (" + lNumQuestionsMessage + "/Unlimited Data Fields)";
      }
      else
      {
        // For example, 12 questions with a CiwSize of 50 give "Questions (12/50 Data Fields)".
        int lNumMaxQuestions = CGlobalVariables.Singleton.LicenseManager.CiwSize;
        tnNode.Text = "Questions (" + lNumQuestionsMessage + "/" + lNumMaxQuestions + " Data Fields)";
      }

      // Load/update Exercises node
      if (CGlobalVariables.Singleton.Study.ACAManager.Count > 0 ||
        CGlobalVariables.Singleton.Study.AcbcManager.Count > 0 ||
        CGlobalVariables.Singleton.Study.CBCManager.Count > 0 ||
        CGlobalVariables.Singleton.Study.CVAManager.Count > 0 ||
        CGlobalVariables.Singleton.Study.MaxDiffManager.Count > 0)
      {
        // Either builds the Exercises branch from scratch, when the node is missing, or reconciles
        // the existing children with the five exercise managers.
        tnNode = GetChildNode(GetStudyNode(), m_strExercisesKey);
        if (tnNode == null)
        {
          // First build: the children are added in manager order, ACA, ACBC, CBC, CVA, then
          // MaxDiff, and within each manager in index order.
          tnNode = InsertNewNode(m_strExercisesKey);
          tnNode.Text = "Exercises";

          TreeNode tnChildNode;
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.ACAManager.Count - 1; i++)
          {
            // Find searches the whole tree for nodes whose Name equals the key and takes the first
            // match, here the Exercises node itself. Each child is named key4_ plus its
            // ExerciseKey, which lets the removal pass below recover the key. The ACA manager is
            // read through an indexer, while the others use GetExercise(i).
            tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseKey, "");
            tnChildNode.Text = CGlobalVariables.Singleton.Study.ACAManager[i].Name;
          }
          // The same pattern for ACBC exercises, added after the ACA children.
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.AcbcManager.Count - 1; i++)
          {
            tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseKey, "");
            tnChildNode.Text = CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).Name;
          }
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.CBCManager.Count - 1; i++)
          {
            tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseKey, "");
            tnChildNode.Text = CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).Name;
          }
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.CVAManager.Count - 1; i++)
          {
            tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseKey, "");
            tnChildNode.Text = CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).Name;
          }
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.MaxDiffManager.Count - 1; i++)
          {
            tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseKey, "");
            tnChildNode.Text = CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).Name;
          }

          // Expand node
          tnNode.Expand();
        }
        else
        {
          // Get live nodes
          TreeNode tnLiveNode = null;
          // Reconcile pass. tnLiveNode remembers the last child placed or updated, across all five
          // loops, so a new exercise is inserted right after its predecessor in manager order and
          // is not simply appended.
          TreeNode tnChildNode;
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.ACAManager.Count - 1; i++)
          {
            // Looks up an existing child by its full node key, key4_ plus ExerciseKey.
            tnChildNode = GetChildNode(tnNode, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseKey);

            // add/update node
            if (tnChildNode == null)
            {
              // No predecessor yet, meaning this is the first exercise in manager order: the new
              // node goes at the end of the Exercises children, not at the front.
              if (tnLiveNode == null)
              {
                tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseKey, "");
              }
              else
              {
                // Inserts directly after the previous exercise's node. For example, with existing
                // children A and C and a new B between them, tnLiveNode is A at index 0, so B is
                // inserted at index 1, giving A, B, C.
                tnChildNode = tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Parent.Nodes.Insert(tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Index + 1, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseKey, "");
              }
              tnChildNode.Text = CGlobalVariables.Singleton.Study.ACAManager[i].Name;
            }
            else
            {
              // An existing node keeps its place. Only its label is updated, so renamed exercises
              // show their new name.
              tnChildNode.Text = CGlobalVariables.Singleton.Study.ACAManager[i].Name;
            }

            // Advanced whether the node was found or created, so the next insertion follows this
            // one.
            tnLiveNode = tnChildNode;
          }
          // ACBC exercises. tnLiveNode carries over from the ACA loop, so a new ACBC node lands
          // after the last ACA node.
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.AcbcManager.Count - 1; i++)
          {
            tnChildNode = GetChildNode(tnNode, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseKey);

            // add/update node
            if (tnChildNode == null)
            {
              if (tnLiveNode == null)
              {
                tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseKey, "");
              }
              else
              {
                tnChildNode = tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Parent.Nodes.Insert(tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Index + 1, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseKey, "");
              }
              tnChildNode.Text = CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).Name;
            }
            else
            {
              tnChildNode.Text = CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).Name;
            }

            tnLiveNode = tnChildNode;
          }
          // CBC exercises. Insertion follows the last ACA or ACBC node handled.
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.CBCManager.Count - 1; i++)
          {
            tnChildNode = GetChildNode(tnNode, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseKey);

            // add/update node
            if (tnChildNode == null)
            {
              if (tnLiveNode == null)
              {
                tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseKey, "");
              }
              else
              {
                tnChildNode = tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Parent.Nodes.Insert(tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Index + 1, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseKey, "");
              }
              tnChildNode.Text = CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).Name;
            }
            else
            {
              tnChildNode.Text = CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).Name;
            }

            tnLiveNode = tnChildNode;
          }
          // CVA exercises, reconciled the same way.
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.CVAManager.Count - 1; i++)
          {
            tnChildNode = GetChildNode(tnNode, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseKey);

            // add/update node
            if (tnChildNode == null)
            {
              if (tnLiveNode == null)
              {
                tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseKey, "");
              }
              else
              {
                tnChildNode = tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Parent.Nodes.Insert(tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Index + 1, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseKey, "");
              }
              tnChildNode.Text = CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).Name;
            }
            else
            {
              tnChildNode.Text = CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).Name;
            }

            tnLiveNode = tnChildNode;

          }
          // MaxDiff exercises, the last group in the order.
          for (int i = 0; i <= CGlobalVariables.Singleton.Study.MaxDiffManager.Count - 1; i++)
          {
            tnChildNode = GetChildNode(tnNode, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseKey);

            // add/update node
            if (tnChildNode == null)
            {
              if (tnLiveNode == null)
              {
                tnChildNode = tvStudy.Nodes.Find(tnNode.Name, true)[0].Nodes.Add(m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseKey, "");
              }
              else
              {
                tnChildNode = tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Parent.Nodes.Insert(tvStudy.Nodes.Find(tnLiveNode.Name, true)[0].Index + 1, m_strExerciseKeyPrefix + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseKey, "");
              }
              tnChildNode.Text = CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).Name;
            }
            else
            {
              tnChildNode.Text = CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).Name;
            }

            tnLiveNode = tnChildNode;
          }

          // Remove dead nodes
          System.Collections.Generic.List<string> strKeyList = new System.Collections.Generic.List<string>();
          // Removal pass: collect the names of children whose key no manager knows any more.
          // Removal waits until the walk ends, because removing a node during the NextNode walk
          // would break the traversal.
          tnChildNode = tnNode.FirstNode;
          while (tnChildNode != null)
          {
            // Strips the five-character key4_ prefix to get the bare exercise key. For example,
            // key4_17 gives 17. Every child name must carry this prefix, or Substring fails on
            // shorter names.
            string keyExercise = tnChildNode.Name.Substring(m_strExerciseKeyPrefix.Length);
            if (CGlobalVariables.Singleton.Study.ACAManager.ExerciseByKey(keyExercise) == null &&
                CGlobalVariables.Singleton.Study.AcbcManager.ExerciseByKey(keyExercise) == null &&
                CGlobalVariables.Singleton.Study.CBCManager.ExerciseByKey(keyExercise) == null &&
                 CGlobalVariables.Singleton.Study.CVAManager.ExerciseByKey(keyExercise) == null &&
                CGlobalVariables.Singleton.Study.MaxDiffManager.ExerciseByKey(keyExercise) == null)
            {
              // The node is kept if any one of the five managers still has the key.
              strKeyList.Add(tnChildNode.Name);
            }
            tnChildNode = tnChildNode.NextNode;
          }
          for (int i = 0; i <= strKeyList.Count - 1; i++)
          {
            // RemoveByKey deletes children by Name. The names come from the list collected above.
            tnNode.Nodes.RemoveByKey(strKeyList[i]);
          }
        }
      }
      else
      { // remove Exercises node if no exercises
        // With no exercise in any manager, the whole Exercises branch is dropped. It is rebuilt
        // from scratch once an exercise exists again.
        RemoveTreeNode(m_strExercisesKey);
      }


      // Load/update Lists node
      tnNode = GetChildNode(GetStudyNode(), m_strListsKey);
      // Lists node. It is created if missing and its label is refreshed on each call.
      if (tnNode == null)
      {
        tnNode = this.InsertNewNode(m_strListsKey);
      }
      tnNode.Text = "Lists";


      // Load/update Questionnaire Access and Passwords node
      tnNode = GetChildNode(GetStudyNode(), m_strQASettingsKey);
      // Node for questionnaire access and password settings, handled like the nodes above.
      if (tnNode == null)
      {
        tnNode = this.InsertNewNode(m_strQASettingsKey);
      }
      tnNode.Text = "Questionnaire Access and Passwords";
    }

    /// <summary>
    /// Each MenuClick_ method calls the matching Click handler, passing the menu item as sender and
    /// EventArgs.Empty. Other code gets the same behaviour as a user's menu click, whatever the
    /// handler checks on sender.
    /// </summary>
    public void MenuClick_AnalysisSettingsFilters()
    {
      this.mnuAnalysisSettingsFilters_Click(this.mnuAnalysisSettingsFilters, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisSettingsSegments()
    {
      this.mnuAnalysisSettingsSegments_Click(this.mnuAnalysisSettingsSegments, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcaHb()
    {
      this.mnuAnalysisAcaHb_Click(this.mnuAnalysisAcaHb, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcaOls()
    {
      this.mnuAnalysisAcaOls_Click(this.mnuAnalysisAcaOls, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcbcCountsReport()
    {
      this.mnuAnalysisAcbcCountsReport_Click(this.mnuAnalysisAcbcCountsReport, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcbcHb()
    {
      this.mnuAnalysisAcbcHb_Click(this.mnuAnalysisAcbcHb, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcbcMonoReg()
    {
      this.mnuAnalysisAcbcMonoReg_Click(this.mnuAnalysisAcbcMonoReg, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisAcbcNoneThreshold()
    {
      this.mnuAnalysisAcbcNoneThreshold_Click(this.mnuAnalysisAcbcNoneThreshold, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisAcbcInteractionSearchTool()
    {
      this.mnuAnalysisACBCInteractionSearchTool_Click(this.mnuAnalysisACBCInteractionSearchTool, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisCbcInteractionSearchTool()
    {
      this.mnuAnalysisCBCInteractionSearchTool_Click(this.mnuAnalysisCBCInteractionSearchTool, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisCbcCounts()
    {
      this.mnuAnalysisCbcCountsReport_Click(this.mnuAnalysisCbcCountsReport, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisCbcLogit()
    {
      this.mnuAnalysisCbcLogit_Click(this.mnuAnalysisCbcLogit, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisCbcLatentClass()
    {
      this.mnuAnalysisCbcLatentClass_Click(this.mnuAnalysisCbcLatentClass, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisCbcHb()
    {
      this.mnuAnalysisCbcHb_Click(this.mnuAnalysisCbcHb, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisCvaOls()
    {
      this.mnuAnalysisCvaOls_Click(this.mnuAnalysisCvaOls, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisCvaMonoReg()
    {
      this.mnuAnalysisCvaMonoReg_Click(this.mnuAnalysisCvaMonoReg, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisCvaHb()
    {
      this.mnuAnalysisCvaHb_Click(this.mnuAnalysisCvaHb, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisMaxDiffCounts()
    {
      this.mnuAnalysisMaxDiffCounts_Click(this.mnuAnalysisMaxDiffCounts, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisMaxDiffScoresHB()
    {
      // The HB wrapper calls mnuAnalysisMaxDiffScores_Click, a handler whose name has no HB
      // suffix, and passes the HB menu item as sender.
      this.mnuAnalysisMaxDiffScores_Click(this.mnuAnalysisMaxDiffScoresHB, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisMaxDiffScoresLogit()
    {
      this.mnuAnalysisMaxDiffScoresLogit_Click(this.mnuAnalysisMaxDiffScoresLogit, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisMaxDiffScoresLatentClass()
    {
      this.mnuAnalysisMaxDiffScoresLatentClass_Click(this.mnuAnalysisMaxDiffScoresLatentClass, System.EventArgs.Empty);
    }

    public void MenuClick_AnalysisOnlineSimulator()
    {
      this.mnuAnalysisOnlineSimulator_Click(this.mnuAnalysisOnlineSimulator, System.EventArgs.Empty);
    }
    public void MenuClick_AnalysisMaxDiffAnalyzer()
    {
      this.mnuAnalysisMaxDiffAnalyzer_Click(this.mnuAnalysisMaxDiffAnalyzer, System.EventArgs.Empty);
    }
    public void MenuClick_ComposeLists()
    {
      this.mnuComposeLists_Click(this.mnuComposeLists, System.EventArgs.Empty);
    }

    public void MenuClick_ComposePreview()
    {
      this.mnuComposePreview_Click(this.mnuComposePreview, System.EventArgs.Empty);
    }

    public void MenuClick_ComposeQASettings()
    {
      this.mnuComposeQASettings_Click(this.mnuComposeQASettings, System.EventArgs.Empty);
    }

    public void MenuClick_ComposeSurveySettings()
    {
      this.mnuComposeSurveySettings_Click(this.mnuComposeSurveySettings, System.EventArgs.Empty);
    }


    public void MenuClick_ComposeVerify()
    {
      this.mnuComposeVerify_Click(this.mnuComposeVerify, System.EventArgs.Empty);
    }

    public void MenuClick_ComposeWriteQuestionnaire()
    {
      this.mnuComposeWriteQuestionnaire_Click(this.mnuComposeWriteQuestionnaire, System.EventArgs.Empty);
    }

    public void MenuClick_FieldAccumulateCapiData()
    {
      this.mnuFieldAccumulateCapiData_Click(this.mnuFieldAccumulateCapiData, System.EventArgs.Empty);
    }

    public void MenuClick_FieldAccumulatePnpData()
    {
      this.mnuFieldAccumulatePnpData_Click(this.mnuFieldAccumulatePnpData, System.EventArgs.Empty);
    }

    public void MenuClick_FieldCreateAccumulatedDataTemplateFile()
    {
      this.mnuFieldCreateAccumulatedDataTemplateFile_Click(this.mnuFieldCreateAccumulatedDataTemplateFile, System.EventArgs.Empty);
    }

    /// <summary>
    /// The only way for outside code to start the Get Data action, since mnuGetData is private.
    /// </summary>
    public void MenuClick_FieldGetData()
    {
      this.mnuGetData_Click(this.mnuGetData, System.EventArgs.Empty);
    }

    public void MenuClick_FieldCreatePnpInterviews()
    {
      this.mnuFieldCreatePnpInterviews_Click(this.mnuFieldCreatePnpInterviews, System.EventArgs.Empty);
    }

    public void MenuClick_FieldAdminModule()
    {
      this.mnuFieldAdminModule_Click(this.mnuFieldAdminModule, System.EventArgs.Empty);
    }

    public void MenuClick_FieldMakeCAPI()
    {
      this.mnuFieldMakeCAPI_Click(this.mnuFieldMakeCAPI, System.EventArgs.Empty);
    }

    public void MenuClick_FieldUploadSurvey()
    {
      this.mnuFieldUploadSurvey_Click(this.mnuFieldUploadSurvey, System.EventArgs.Empty);
    }

    public void MenuClick_FieldManualUpload()
    {
      this.mnuFieldManualUpload_Click(this.mnuFieldManualUpload, System.EventArgs.Empty);
    }

    public void MenuClick_FieldGenerateData()
    {
      this.mnuFieldGenerateData_Click(this.mnuFieldGenerateData, System.EventArgs.Empty);
    }

    public void MenuClick_FileCloseStudy()
    {
      this.mnuFileCloseStudy_Click(this.mnuFileCloseStudy, System.EventArgs.Empty);
    }

    public void MenuClick_FileDataManagement()
    {
      // Unlike the other wrappers, this calls the dialog helper directly with fixed arguments and
      // goes through no click handler.
      OpenDataManagementDialog(1, -1);
    }

    public void MenuClick_FileExit()
    {
      this.mnuFileExit_Click(this.mnuFileExit, System.EventArgs.Empty);
    }

    public void MenuClick_FileNewStudy()
    {
      this.mnuFileNewStudy_Click(this.mnuFileNewStudy, System.EventArgs.Empty);
    }

    public void MenuClick_FileOpenStudy()
    {
      this.mnuFileOpenStudy_Click(this.mnuFileOpenStudy, System.EventArgs.Empty);
    }

    public void MenuClick_FilePrintStudy()
    {
      this.mnuFilePrintStudy_Click(this.mnuFilePrintStudy, System.EventArgs.Empty);
    }

    /// <summary>
    /// Only the first recent-file slot has a public wrapper.
    /// </summary>
    public void MenuClick_FileRecent1()
    {
      this.mnuFileRecent1_Click(this.mnuFileRecent1, System.EventArgs.Empty);
    }
    #endregion


    #region Private variables

    /// <summary>
    /// Node Name keys used by UpdateTreeView for GetChildNode, InsertNewNode and RemoveTreeNode.
    /// They must stay distinct, because lookups are by exact key.
    /// </summary>
    private const string m_strStudyKey = "key0";
    private const string m_strStudyNotesKey = "key1";
    private const string m_strQuestionsKey = "key2";
    private const string m_strListsKey = "key3";
    private const string m_strExercisesKey = "key4";
    /// <summary>
    /// Built from the Exercises key plus an underscore, so an exercise child's name never equals
    /// key4 itself. The removal pass strips exactly this prefix length.
    /// </summary>
    private const string m_strExerciseKeyPrefix = "key4_";
    private const string m_strQASettingsKey = "key5";

    /// <summary>
    /// Static, so one value is shared by every frmStudy instance, not held per form.
    /// </summary>
    private static bool m_bStudyFormClosedEventExecuting = false;

    #endregion
  }
}
