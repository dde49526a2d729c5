/*
 * Holds application-wide state behind a lazily created singleton: install paths, editor settings,
 * the active study, service and license handles, and the syntax languages used by the script
 * editors. The private constructor runs once, on the first read of Singleton. It loads each
 * language from an XML definition under the Resources folder, so those files must exist and define
 * the expected language classes before any caller touches Singleton. Most members are plain
 * properties that other code fills in later, while those with private setters are fixed by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using BRASATEC.Data;
using System.ServiceProcess;

namespace BRASATEC.ZaldeVia
{
    using Application = System.Windows.Forms.Application;
    /// <summary>
    /// Summary description for CGlobalVariables.
    /// </summary>
    public class CGlobalVariables
    {
        private CGlobalVariables()
        {
            // Both paths come from the process base directory, not the working directory, so they
            // stay the same whatever CurrentDirectory holds; ApachePath is that directory plus
            // LocalWeb.
            ApachePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalWeb");
            ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;
            CurrentDirectory = "";
            CurrentGraphicsDirectory = "";
            DataSettings = new CDataSettings();
            // Parsed with the current culture, but because day and month are both 1 the result is
            // 1 January 1970 under either order; the Kind is Unspecified because the string
            // carries no time zone.
            Epoch = DateTime.Parse("1/1/1970");
            FormSettings = new CFormsSettings();
            // Each cast requires the XML file to define a language of exactly that class;
            // otherwise the constructor throws InvalidCastException, and with it the first access
            // to Singleton.
            DGScriptLanguage = (CDGScriptDynamicSyntaxLanguage)LoadLanguageFromXml("ActiproSoftware.DGScript.xml");
            ((CPerlDynamicSyntaxLanguage)DGScriptLanguage.ChildLanguages["Perl"]).ScriptType = CPerlDynamicSyntaxLanguage.ScriptWords.DataGenerator;
            LangAuthNoSysLanguage = (CLangAuthNoSysDynamicSyntaxLanguage)LoadLanguageFromXml("ActiproSoftware.LangAuthNoSys.xml");
            HtmlLanguage = (HtmlDynamicSyntaxLanguage)LoadLanguageFromXml("ActiproSoftware.HTML.xml");
            JScriptLanguage = (JScriptDynamicSyntaxLanguage)LoadLanguageFromXml("ActiproSoftware.PJScript.xml");
            BRASATECScriptLanguage = (CSSIScriptDynamicSyntaxLanguage)LoadLanguageFromXml("ActiproSoftware.PSSIScript.xml");
            // Only BRASATECScriptLanguage is marked as a parent language here; the other languages
            // are left as loaded.
            BRASATECScriptLanguage.IsParentLanguage = true;
            // Splits a loop variable name from its numeric suffix: for i.3 group 1 is i and group
            // 2 is .3, and for x1.-2.5 group 1 is x1 and group 2 is .-2.5. The name must start
            // with a letter of either case, and the suffix must start with a dot and a digit,
            // optionally with a minus between them.
            LoopVar = new Regex(@"^([a-z]\w*)(\.-?\d+[-\.0-9]*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            LanguageAuthoringVariables = new CAuthoringVariables();
            LanguageResources = new CDynamicLanguageResources();

            // Created empty and never replaced, since the setter is private; callers add and
            // remove tasks on this one shared list.
            RunningTasks = new List<Task>();
        }

        /// <summary>
        /// Find the syntaxlanguage whose XML file is strXMLFile and return it.
        /// </summary>
        static SyntaxLanguage LoadLanguageFromXml(string strXMLFile)
        {
            // A throwaway editor is used only to parse the file; its Document.Language is returned
            // and the editor itself is dropped.
            SyntaxEditor edit = new SyntaxEditor();
            // Files are read from the Resources folder under the base directory, so the path does
            // not depend on the working directory.
            edit.Document.LoadLanguageFromXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", strXMLFile), 0);
            SyntaxLanguage oLang = edit.Document.Language;

            return oLang;
        }

        #region Properties

        /// <summary>
        /// Returns the GlobalVariable singleton.
        /// </summary>
        public static CGlobalVariables Singleton
        {
            // Lazy<T> in its default mode builds the instance only once, even when several threads
            // read Singleton at the same time, and every later read returns that same object.
            get { return m_oSingleton.Value; }
        }

        /// <summary>
        /// Set/get the application form.
        /// </summary>
        public frmZaldeVia FrmApp
        {
            get;
            set;
        }

        /// <summary>
        /// Current study
        /// </summary>
        public CStudy Study { get; set; }

        /// <summary>
        /// The active event manager for this instance.
        /// </summary>
        public IEventManager EventManager { get; set; }

        /// <summary>
        /// Recently used files / projects manager
        /// </summary>
        public CRecentlyUsedMenuManager RecentlyUsedMenuManager { get; set; }

        /// <summary>
        /// License manager
        /// </summary>
        public CLicenseManager LicenseManager { get; set; }

        /// <summary>
        /// Whether experimental features are enabled
        /// </summary>
        public bool ExperimentalFeaturesEnabled
        {
            get
            {
                // Checked on every read rather than cached, so creating or deleting the
                // experimental_features file in the install folder changes the result without a
                // restart; only the file's presence matters, never its contents.
                return File.Exists(Path.Combine(Singleton.ApplicationPath, "experimental_features"));
            }
        }

        /// <summary>
        /// Root application installation file path
        /// </summary>
        public string ApplicationPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Root directory to the apache installation
        /// </summary>
        public string ApachePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Epoch date
        /// </summary>
        public DateTime Epoch
        {
            get;
            private set;
        }

        /// <summary>
        /// Matches letter followed by numbers
        /// </summary>
        public Regex LoopVar{ get; private set; }

        /// <summary>
        /// Retrieves the current directory.
        /// </summary>
        public string CurrentDirectory { get; set; }

        /// <summary>
        /// The current graphics directory.
        /// </summary>
        public string CurrentGraphicsDirectory { get; set; }

        /// <summary>
        /// Port number for local web
        /// </summary>
        public int LocalWebPortNumber { get; set; }

        /// <summary>
        /// Set of project settings for the forms editor.
        /// </summary>
        public CFormsSettings FormSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Set of project settings for the data editor.
        /// </summary>
        public CDataSettings DataSettings
        {
            // Unlike FormSettings, this has a public setter, so other code may replace the whole
            // data settings object after construction.
            get;
            set;
        }

        /// <summary>
        /// The apache controller service
        /// </summary>
        public ServiceController Apache { get; set; }

        /// <summary>
        /// When local web starts, warn the user if any of these conditions exist:
        /// The apache service is not running
        /// There are no local .project files in the local web directories
        /// 
        /// Once the user has moved beyond the warning (user closing the tree with the warning message visible), don't warn again.
        /// </summary>
        public bool ApacheWarn { get; set; }

        /// <summary>
        /// Running tasks, they'll be able to be stopped when the tasks need to be updated
        /// </summary>
        public List<Task> RunningTasks
        {
            get;
            private set;
        }
        #endregion

        #region Language Members

        /// <summary>
        /// HTML Dynamic Language
        /// </summary>
        public HtmlDynamicSyntaxLanguage HtmlLanguage
        {
            get;
            private set;
        }

        /// <summary>
        /// JScript Language
        /// </summary>
        public JScriptDynamicSyntaxLanguage JScriptLanguage
        {
            get;
            private set;
        }

        /// <summary>
        /// BRASATECScript Language
        /// </summary>
        public CSSIScriptDynamicSyntaxLanguage BRASATECScriptLanguage
        {
            get;
            private set;
        }

        /// <summary>
        /// Data Generator Script Language (DGScript)
        /// </summary>
        public CDGScriptDynamicSyntaxLanguage DGScriptLanguage
        {
            get;
            private set;
        }

        /// <summary>
        /// Language Authoring Without System Variables Language
        /// </summary>
        public CLangAuthNoSysDynamicSyntaxLanguage LangAuthNoSysLanguage
        {
            get;
            private set;
        }

        /// <summary>
        /// Authoring variables. This includes language authoring variables and home directory variables.
        /// </summary>
        public CAuthoringVariables LanguageAuthoringVariables
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores static resources related to languages.
        /// </summary>
        public CDynamicLanguageResources LanguageResources
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores a singleton.
        /// </summary>
        private static readonly Lazy<CGlobalVariables> m_oSingleton = new Lazy<CGlobalVariables>(() => new CGlobalVariables());

        #endregion
    }
}
