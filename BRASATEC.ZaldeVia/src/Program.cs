/*
 * Startup and shell helpers for a Windows Forms desktop application, plus a small checker that
 * rejects page-level HTML tags in editor text. Main runs startup in a set order: it checks the
 * license, starts the syntax editor's parser service, probes the COM components, loads the
 * settings, creates the main form, installs user files, shows the splash form and then runs the
 * message loop. The other public methods are called from menus. They open the help file, the
 * manual, the website, mail or the update page, or they run the update check. CheckForUpdates and
 * InstallUserFiles both read and save values through the shared FormSettings object. That object
 * must be loaded before either one runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Win32;


namespace BRASATEC.ZaldeVia
{
  using Application = System.Windows.Forms.Application;

  /// <summary>
  /// Holds the entry point and the static actions reached from menus. Every method here relies on
  /// CGlobalVariables.Singleton for shared state such as settings, the license manager, the main
  /// form and the running tasks.
  /// </summary>
  public static class Program
  {
    //Help file
    private const string Helpfile = "ZaldeVia.chm";

    /// <summary>
    /// Opens the compiled help file with the program the shell associates with it. The file name is
    /// relative, so the current directory is pointed at the startup folder for the launch and
    /// restored afterwards.
    /// </summary>
    public static void ShowOnlineHelp()
    {
      //Store the current directory for restoring later.
      string strCurrentDirectory = Environment.CurrentDirectory;

      //Set the current directory to the application startup path.
      Environment.CurrentDirectory = Application.StartupPath;

      //Start a new process and display the online help file.
      ProcessStartInfo psi = new ProcessStartInfo();

      // Win32NT covers every NT-based Windows. There, "cmd /c start" hands the file to the shell,
      // which picks the associated viewer.
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
      {
        psi.FileName = "cmd.exe";
        psi.Arguments = @"/c start ZaldeVia.chm";
      }
      else
      {
        psi.FileName = "start.exe";
        psi.Arguments = Program.Helpfile;
      }
      //Hide the process window.
      psi.WindowStyle = ProcessWindowStyle.Hidden;

      //Verify that the process started; a program that cannot be found also leaves no help open.
      bool bStarted;
      // Process.Start throws Win32Exception when the executable cannot be found. Both that case
      // and a null result lead to the same message box.
      try
      {
        bStarted = Process.Start(psi) != null;
      }
      catch (System.ComponentModel.Win32Exception)
      {
        bStarted = false;
      }
      if (!bStarted)
      {
        MessageBox.Show("Could not find the Online Help.  If you need further assistance, please contact Fabrikam Labs.", "Online Help missing",
          MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }

      //Restore the original current directory.
      Environment.CurrentDirectory = strCurrentDirectory;
    }

    private const string Manualfile = "ZaldeVia_Manual.pdf";

    /// <summary>
    /// Opens the PDF manual from the startup folder. It first uses the registry to check that some
    /// program is registered to open .pdf files. The launch itself goes through the shell
    /// association and not through the command read here.
    /// </summary>
    public static void ShowManual()
    {
      //Retrieve the file association information for the file extension .pdf from the registry.
      string strAppOpenPdf = string.Empty;

      RegistryKey hkcr = Registry.ClassesRoot;
      if (hkcr != null)
      {
        // The default value of HKCR\.pdf names the document class. The default value of that
        // class's Shell\Open\Command key holds the open command. If either key is missing,
        // strAppOpenPdf stays empty.
        RegistryKey rkPdf = hkcr.OpenSubKey(".pdf");
        if (rkPdf != null)
        {
          string strDocClass = (string)rkPdf.GetValue(string.Empty, string.Empty);
          RegistryKey rkDocClass = hkcr.OpenSubKey(strDocClass + @"\Shell\Open\Command");
          if (rkDocClass != null)
          {
            strAppOpenPdf = (string)rkDocClass.GetValue(string.Empty, string.Empty);

            rkDocClass.Close();
          }
          rkPdf.Close();
        }

        hkcr.Close();
      }

      // No registered open command means no viewer. The method reports this and stops before it
      // looks for the file.
      if (string.IsNullOrEmpty(strAppOpenPdf))
      {
        MessageBox.Show("Could not launch Adobe Acrobat® Reader®.  This program is required for viewing the electronic documentation in .PDF format.  If you need further assistance, please contact Fabrikam Labs.", "Adobe Reader not found",
        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      //Obtain a path to the manual in the application directory.
      string strFilePath = Path.Combine(Application.StartupPath, Manualfile);

      //Verify that the manual exists in the application directory.
      if (File.Exists(strFilePath) == false)
      {
        // The full path is shown so the user can see where the manual was expected to be.
        MessageBox.Show("The manual '" + strFilePath + "' is missing.  It may have been accidentally deleted.  If you need further assistance, please contact Fabrikam Labs.", "Manual not found",
        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      //Start a new process and display the manual.
      if (Process.Start(strFilePath) == null)
      {
        MessageBox.Show("Could not launch Adobe Acrobat® Reader®.  This program is required for viewing the electronic documentation in .PDF format.  If you need further assistance, please contact Fabrikam Labs.", "Adobe Reader not found",
        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
    }

    public static void ShowWebsite()
    {
      // Passing a URL to Process.Start lets the shell open it in the default browser.
      Process.Start("http://www.fabrikamlabs.example/");
    }

    public static void EmailSupport()
    {
      // A mailto URI opens the default mail handler with the recipient and subject already filled
      // in.
      Process.Start("mailto:support@fabrikamlabs.example?subject=CBC{1}FHB{1}" + "0" + "support");
    }

    public static void ShowUpdates()
    {
      string version = Assembly.GetExecutingAssembly().GetName(false).Version.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').TrimEnd('.');
      Process.Start("http://www.fabrikamlabs.example/version/version.pl?pro=zaldevia&ver=" + version);
    }

    public static void ShowAcademicUseRestriction()
    {
      MessageBox.Show("Use of this software is restricted to non-commercial academic research projects for which no compensation is received.  Students using this software must be enrolled in the accredited academic institution to which the software is licensed at the time of use.  Faculty of the licensed institution may use the lab license for non-commercial academic research projects subject to the license limitations.  The software may be installed on individuals computers and in school computer labs.", "Academic Use Restriction");
    }

    /// <summary>
    /// Opens one topic page inside the help file. For example, topic "Settings" opens
    /// "Settings.htm". If ctrl is null, the active form is used as the parent. If no form is active
    /// either, nothing is shown.
    /// </summary>
    public static void ShowHelpTopic(Control ctrl, string strHelpTopic)
    {
      if (ctrl == null)
      {
        ctrl = Form.ActiveForm;
      }

      if (ctrl != null)
      {
        Help.ShowHelp(ctrl, Program.Helpfile, strHelpTopic + ".htm");
      }
    }

    /// <summary>
    /// Uses the form's Name as the topic, but always parents the help window to the active form.
    /// frm must not be null when a form is active.
    /// </summary>
    public static void ShowHelpTopic(Form frm)
    {
      if (Form.ActiveForm != null)
      {
        Help.ShowHelp(Form.ActiveForm, Program.Helpfile, frm.Name + ".htm");
      }
    }

    /// <summary>
    /// Checks the web for a newer version and may show the update dialog. With bForceDisplay false
    /// (startup), nothing runs when the saved option is Never, and failures stay silent. With
    /// bForceDisplay true (menu), the check runs whatever the option is, and every outcome is
    /// reported.
    /// </summary>
    public static void CheckForUpdates(bool bForceDisplay = false) {
      var updateCheckOption = (BRASATEC.Application.WebUpdateCheckOptions)CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.AutoCheckForUpdates", (int)BRASATEC.Application.WebUpdateCheckOptions.AllVersions);

      if (updateCheckOption != BRASATEC.Application.WebUpdateCheckOptions.Never || bForceDisplay) {
        // The dotted current version, for example "8.4.8", is compared against the versions the
        // server reports.
        string versionString = "8_4_8".Replace('_', '.');
        // Only the startup path fetches in advance on a pool thread. A forced check leaves fetch
        // null and fetches inline inside updateCheck.
        var fetch = bForceDisplay ? null : Task.Factory.StartNew(() => BRASATEC.Application.WebUpdateCheck.CheckForUpdate("ZALDEVIA", versionString));
        Action updateCheck = () => {
          // fetch.Result does not block here, because the continuation runs only after the task
          // has completed.
          var result = fetch == null ? BRASATEC.Application.WebUpdateCheck.CheckForUpdate("ZALDEVIA", versionString) : fetch.Result; // e.g., version = "8.2.2-Alpha1";

          if (result == null) {
            if(bForceDisplay) {
              MessageBox.Show("The update check could not retrieve any update information.\nYou may not be connected to the internet.", "Update Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return;
          }

          // The AllVersions option offers an update when Latest is newer. This is decided before
          // the Update null check, because Latest does not depend on Update.
          bool doUpdate = updateCheckOption == BRASATEC.Application.WebUpdateCheckOptions.AllVersions && BRASATEC.Application.WebUpdateCheck.CompareVersions(result.Latest.Version, versionString) > 0;
          
          if (result.Update == null) { //shouldn't happen, but if it does, deal with it
            MessageBox.Show("The update check could not retrieve any update information.\nNo information is available.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);

            return;
          }

          // The MajorMinorPatch option looks at result.Update. For example, with current version
          // 8.4.8, Latest 8.5.0 and Update 8.4.9, MajorMinorPatch sets doUpdate through Update,
          // and AllVersions sets it through Latest.
          doUpdate |= updateCheckOption == BRASATEC.Application.WebUpdateCheckOptions.MajorMinorPatch && BRASATEC.Application.WebUpdateCheck.CompareVersions(result.Update.Version, versionString) > 0;

          // A forced check shows the dialog when either reported version is newer, whatever the
          // option. A startup check shows it only when doUpdate is set.
          if ((bForceDisplay && (BRASATEC.Application.WebUpdateCheck.CompareVersions(result.Latest.Version, versionString) > 0 || BRASATEC.Application.WebUpdateCheck.CompareVersions(result.Update.Version, versionString) > 0)) || doUpdate) { // don't show if forced and the reported version is less than or equal to the current... (nothing to report)
            var dlg = new BRASATEC.Forms.VersionUpdateForm();
            dlg.Initialize(result, updateCheckOption, false);

            dlg.ShowDialog();

            // The dialog lets the user change the check option. A changed value is written and
            // saved at once so that the next startup respects it.
            if (updateCheckOption != dlg.UpdateOption) {
              //update the option
              updateCheckOption = dlg.UpdateOption;
              CGlobalVariables.Singleton.FormSettings.SetSetting("BRASATEC_Web_Settings.AutoCheckForUpdates", (int)updateCheckOption);
              CGlobalVariables.Singleton.FormSettings.Save();
            }
          } else if (bForceDisplay) {
            MessageBox.Show("Your software is up to date.", "Update Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
        };

        // A check from the menu runs synchronously so its messages follow the click. The startup
        // check fetches on a pool thread so it does not delay the main window, then shows its
        // results on the UI thread.
        if (bForceDisplay) {
          updateCheck();
        } else {
          // The continuation runs only if the fetch completes without a fault, so a failed startup
          // fetch shows nothing. FromCurrentSynchronizationContext captures the calling thread's
          // context so the dialog opens on the UI thread. It depends on the forms created earlier
          // in Main having installed that context.
          fetch.ContinueWith(t => updateCheck(), System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
      }
    }

    public static void ShowLicenseManager() {
      BRASATEC.Application.Licensing.LicenseManagerApp.DisplayLicenseManagerForm(null);
    }

    /// <summary>
    /// Startup order matters. FormSettings must be loaded before InstallUserFiles and
    /// CheckForUpdates read it. FrmApp must exist before the splash form and before
    /// Application.Run. A license failure closes down after the splash form is already visible. The
    /// finally block stops the parser service on every exit path: normal exit, failed license or
    /// exception.
    /// </summary>
    [STAThread]
    public static void Main()
    {
      System.Net.ServicePointManager.Expect100Continue = true; //allow the software to communicate via https using the preferred protocol					
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US"); // Get around an issue in ZaldeVia_WebWin

      try
      {
        //Load the license manager.
        CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
        // The result is only acted on later, after the splash form is up. A demo license is let
        // through even when this check fails.
        bool bLicense = CGlobalVariables.Singleton.LicenseManager.CheckLicense();

        //Start the parser service for Actipro.
        ActiproSoftware.SyntaxEditor.SemanticParserService.Start();

        //Verify the Install Probe has been successful.
        InstallProbeCheck();

        //Load the form settings.
        CGlobalVariables.Singleton.FormSettings.Load();

        //Load the MDI window that will display the user interface.
        ActiproSoftware.Products.ActiproLicenseProvider.AddHintAssemblyName(Application.ProductName);

        CGlobalVariables.Singleton.EventManager            = new CEventManager();
        CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
        CGlobalVariables.Singleton.FrmApp                  = new frmZaldeVia();

        //Install any user files.
        InstallUserFiles();

        //Load the splash form.
        SplashForm oSplashForm = new SplashForm();
        oSplashForm.Show();
        Application.DoEvents();


        // Creates one object from each slow-to-load library (spreadsheet, calc, calendar and
        // SQLite) on a pool thread. This warms up their loading while the splash form shows. The
        // objects are discarded, and nothing waits on this task.
        Task.Factory.StartNew(() => { // for slow-to-init

          var sp = new FarPoint.Win.Spread.FpSpread();
          var be = new FarPoint.CalcEngine.BooleanExpression(true);
          var de = new FarPoint.PluginCalendar.WinForms.DayElement();
          var sqc = new System.Data.SQLite.SQLiteConnection();

        });

        Cursor.Current = Cursors.WaitCursor;

        //Exit the software if the license fails.
        if (bLicense == false && CGlobalVariables.Singleton.LicenseManager.IsDemo == false)
        {
          //Restore the cursor.
          Cursor.Current = Cursors.Default;

          //Reset the splash dialog.
          oSplashForm.Halt();

          //Ensure the UI thread closes, if open.
          CGlobalVariables.Singleton.FrmApp.Halt();

          // Returning from Main without Application.Run ends the application. The finally block
          // still stops the parser service.
          return;
        }

        //Start Apache if configured for auto.
        if (GlobalMethods.GetApacheAuto())
        {
          // The empty string is passed straight to GlobalMethods.StartApache.
          GlobalMethods.StartApache(string.Empty);
        }

        //Enable the splash form progress timer.
        oSplashForm.StartTimer();

        //Restore the cursor.
        Cursor.Current = Cursors.Default;

        // This is the non-forced startup check. Its continuation is posted to the UI thread and
        // runs once the message loop below is pumping.
        CheckForUpdates();

        // Blocks until the main form closes.
        Application.Run( CGlobalVariables.Singleton.FrmApp );

      }
      catch (Exception ex)
      {
        //Restore the cursor.
        Cursor.Current = Cursors.Default;

        //Show an error dialog.
        MessageBox.Show(ex.Message + " - Error " + ex.GetType().FullName, "Application Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

        //Exit gracefully after an exception.
        ExitApp();

        //Write the stack trace to the console.
        Console.WriteLine(ex.StackTrace);
      }
      finally
      {
        //Ensure the Actipro text parser service stops.
        ActiproSoftware.SyntaxEditor.SemanticParserService.Stop();
      }
    }

    /// <summary>
    /// Called after a startup exception. It stops and disposes Apache on a background thread, then
    /// waits up to 10000 ms for the tasks in RunningTasks. It does not wait for the Apache thread
    /// itself, and IsBackground keeps that thread from holding the process open.
    /// </summary>
    internal static void ExitApp()
    {
      // Stop Apache on a background thread.

      System.Threading.Thread shutApacheThread = new System.Threading.Thread(() => {
        //Dispose the Apache program.
        try {
          //Stop Apache if running.
          GlobalMethods.StopApache();

          // Clearing the shared reference after Dispose means later code sees null and does not
          // use a disposed object.
          if (CGlobalVariables.Singleton.Apache != null) {
            CGlobalVariables.Singleton.Apache.Dispose();
            CGlobalVariables.Singleton.Apache = null;
          }
        } catch { }
      }) { IsBackground = true };
      shutApacheThread.Start();
      
      // WaitAll throws AggregateException when a task has faulted or been cancelled. The empty
      // catch lets shutdown continue either way. After 10 seconds, tasks that are still running
      // are left as they are.
      try {
        // wait on and close running tasks
        Task.WaitAll(CGlobalVariables.Singleton.RunningTasks.ToArray(), 10000 /* 10 sec */);
      } catch { }
    }
    /// <summary>
    /// Pairs a display name with a delegate that tries to create one COM object. InstallProbeCheck
    /// runs the delegate, and if it throws, the name is listed in the error report.
    /// </summary>
    private struct ProbeCheck
    {
      public readonly string Name;
      public readonly Verify Check;

      public ProbeCheck(string name, Verify check)
      {
        this.Name = name;
        this.Check = check;
      }

      public delegate void Verify();
    }

    /// <summary>
    /// Tries to create each registered COM class once so that missing or broken registrations show
    /// up at startup. Every probe runs even after one fails, so a single message lists all
    /// failures. Startup continues after the message in every case.
    /// </summary>
    private static void InstallProbeCheck()
    {
      //Ensure all the COM objects install correctly.
      //Complain to the user when an error occurs.
      var sbErrors = new System.Text.StringBuilder("Install Probe Check Error" + "\n" + "Please contact Fabrikam Labs for assistance." + "\n" + "Could not create the following COM objects:" + "\n\n");

      try
      {
        ProbeCheck[] probeTable = {
          new ProbeCheck("CoACABuildLib.ACABuild",
            delegate() { CoACABuildLib.ACABuild obj = new CoACABuildLib.ACABuild(); }),
          new ProbeCheck("CoACAHBEngineLib.ACAHBEngine",
            delegate() { CoACAHBEngineLib.ACAHBEngine obj = new CoACAHBEngineLib.ACAHBEngine(); }),
          new ProbeCheck("CoACAOLSLib.ACAOLS",
            delegate() { CoACAOLSLib.ACAOLS obj = new CoACAOLSLib.ACAOLS(); }),
          new ProbeCheck("CoACBCHBEngineLib.ACBCHBEngine",
            delegate() { CoACBCHBEngineLib.ACBCHBEngine obj = new CoACBCHBEngineLib.ACBCHBEngine(); }),
          new ProbeCheck("CoCBCBuildLib.CBCBuild",
            delegate() { CoCBCBuildLib.CBCBuild obj = new CoCBCBuildLib.CBCBuild(); }),
          new ProbeCheck("CoCBCDesign2Lib.CBCDesigner2",
            delegate() { CoCBCDesign2Lib.CBCDesigner2 obj = new CoCBCDesign2Lib.CBCDesigner2(); }),
          new ProbeCheck("CoCBCDesign2Lib.CBCTestDesign2",
            delegate() { CoCBCDesign2Lib.CBCTestDesign2 obj = new CoCBCDesign2Lib.CBCTestDesign2(); }),
          new ProbeCheck("CoCBCLogitLib.CBCLogit",
            delegate() { CoCBCLogitLib.CBCLogit obj = new CoCBCLogitLib.CBCLogit(); }),
          new ProbeCheck("CoCVABuildLib.CVABuild",
            delegate() { CoCVABuildLib.CVABuild obj = new CoCVABuildLib.CVABuild(); }),
          new ProbeCheck("CoCVADesignLib.CoCVADesigner",
            delegate() { CoCVADesignLib.CoCVADesigner obj = new CoCVADesignLib.CoCVADesigner(); }),
          new ProbeCheck("CoCVADesignLib.CoCVATestDesigner",
            delegate() { CoCVADesignLib.CoCVATestDesigner obj = new CoCVADesignLib.CoCVATestDesigner(); }),
          new ProbeCheck("CoCVAHBEngineLib.CVAHBEngine",
            delegate() { CoCVAHBEngineLib.CVAHBEngine obj = new CoCVAHBEngineLib.CVAHBEngine(); }),
          new ProbeCheck("CoCVAUtilCalcLib.CoCVAMonoReg",
            delegate() { CoCVAUtilCalcLib.CoCVAMonoReg obj = new CoCVAUtilCalcLib.CoCVAMonoReg(); }),
          new ProbeCheck("CoCVAUtilCalcLib.CoCVAOLS",
            delegate() { CoCVAUtilCalcLib.CoCVAOLS obj = new CoCVAUtilCalcLib.CoCVAOLS(); }),
          new ProbeCheck("CoLegacyFileLib.CoAcaFile",
            delegate() { CoLegacyFileLib.CoAcaFile obj = new CoLegacyFileLib.CoAcaFile(); }),
          new ProbeCheck("CoLegacyFileLib.CoAcdFile",
            delegate() { CoLegacyFileLib.CoAcdFile obj = new CoLegacyFileLib.CoAcdFile(); }),
          new ProbeCheck("CoLegacyFileLib.CoUtilityFile",
            delegate() { CoLegacyFileLib.CoUtilityFile obj = new CoLegacyFileLib.CoUtilityFile(); }),
          new ProbeCheck("CoUtilGraphLib.UtilityGraph",
            delegate() { CoUtilGraphLib.UtilityGraph obj = new CoUtilGraphLib.UtilityGraph(); }),
          new ProbeCheck("CoLClassEngineLib.LClassEngine",
            delegate() { CoLClassEngineLib.LClassEngine obj = new CoLClassEngineLib.LClassEngine(); }),
          new ProbeCheck("CoCBCHBEngineLib.CBCHBEngine",
            delegate() { CoCBCHBEngineLib.CBCHBEngine obj = new CoCBCHBEngineLib.CBCHBEngine(); }),
      };

        // Check all probes and track all failures.
        var failureFound = false;

        // Each probe gets its own catch, so one failure does not skip the probes after it. Each
        // failed name goes on its own line under the header text.
        foreach (ProbeCheck probe in probeTable)
        {
          try
          {
            probe.Check();
          }
          catch
          {
            sbErrors.AppendLine(probe.Name);
            failureFound = true;
          }
        }

        // With no failures, no dialog appears, and the header in sbErrors is never shown.
        if (failureFound)
        {
          MessageBox.Show(sbErrors.ToString(), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      catch (Exception ex)
      {
        // Reports anything raised outside the per-probe catch, such as failures while building the
        // table or showing the dialog.
        MessageBox.Show("An error occurred during install probe check" + "\n\n" + ex.Message);
      }
    }

    /// <summary>
    /// Prepares per-user folders and the settings that point to them. It copies the sample studies
    /// for this version into the samples folder. It defaults the styles folder to Documents and
    /// creates it. It defaults the graphics folder to the application folder without creating it.
    /// It then saves the settings, so the defaults persist.
    /// </summary>
    private static void InstallUserFiles()
    {
      //Handle sample studies.
      string strSamplesFolder = GlobalMethods.GetSamplesFolder();

      // Samples are copied only when the target folder exists or can be created. Otherwise a
      // warning is shown, and the styles and graphics steps still run.
      if (FileMethods.CreateFolderAndParentFolders(strSamplesFolder))
      {
        //Verify any existing samples in the user profile folder.
        string strSamplesFolderSource = CGlobalVariables.Singleton.ApplicationPath + @"\Samples\Version " + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMajorPart.ToString() + "." + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMinorPart.ToString() + "." + FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FilePrivatePart.ToString();
        if (Directory.Exists(strSamplesFolderSource))
        {
          InstallFolder(strSamplesFolderSource, strSamplesFolder);
        }
      }
      else
      {
        MessageBox.Show("BRASATEC Web was not able to install (or verify the installation of) the sample studies.  The sample studies on the Help menu may not be available.  Please contact Fabrikam Labs for assistance.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      //Handle styles folder.
      string strStylesFolder = CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.StylesLibraryFolder", "");

      // An empty setting means none was ever stored. The default is written back so that later
      // runs and the settings dialog see it.
      if (strStylesFolder == "")
      {
        //Path not found in file, create default.
        strStylesFolder = Path.Combine(FileMethods.GetSpecialFolder(Environment.SpecialFolder.Personal), @"Fabrikam Labs\BRASATEC Web") + "\\Styles";
        CGlobalVariables.Singleton.FormSettings.SetSetting("BRASATEC_Web_Settings.StylesLibraryFolder", strStylesFolder);
      }

      //Verify the style folder exists (or can be created).
      if (Directory.Exists(strStylesFolder) == false)
      {
        // An existing folder skips creation. A path that cannot be created gives a warning, but
        // startup goes on.
        if (FileMethods.CreateFolderAndParentFolders(strStylesFolder) == false)
        {
          //Installation or repair failed.
          MessageBox.Show("BRASATEC Web was not able to create (or verify the existence of) the styles folder.  User styles may not be available in the Styles Library.  Please verify that the path to your styles is correct in the \"BRASATEC Web Settings\" dialog (Choose \"BRASATEC Web Settings...\" on the \"File\" menu to access the \"BRASATEC Web Settings\" dialog.)  If you need more assistance, please contact Fabrikam Labs.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

      //Install Graphics Library folder.
      string strGraphicsFolder = CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.GraphicsLibraryFolder", "");
      // Unlike the styles folder, the graphics folder is only recorded here and is not checked or
      // created.
      if (strGraphicsFolder == "")
      {
        strGraphicsFolder = CGlobalVariables.Singleton.ApplicationPath + @"\Graphics";
        CGlobalVariables.Singleton.FormSettings.SetSetting("BRASATEC_Web_Settings.GraphicsLibraryFolder", strGraphicsFolder);
      }

      // Saves once for both defaults set above.
      CGlobalVariables.Singleton.FormSettings.Save();
    }

    /// <summary>
    /// Merges a source tree into a target folder without changing files the user already has. A
    /// missing target gets a whole-tree copy. An existing target gets only the missing files, and
    /// then each subfolder is handled the same way.
    /// </summary>
    private static void InstallFolder(string strFolderSource, string strFolder)
    {
      //Verify the supplied folder exists.
      if (Directory.Exists(strFolder) == false)
      {
        //Create the folder.
        GlobalMethods.CopyFolder(new DirectoryInfo(strFolderSource), new DirectoryInfo(strFolder), true);
      }
      else
      {
        //Verify each file.
        foreach (FileInfo fileSource in new DirectoryInfo(strFolderSource).GetFiles())
        {
          //Try to create a file object for the file in the user profile folder.
          FileInfo fileTarget = new FileInfo(Path.Combine(strFolder, fileSource.Name));

          //If the file does not exist, copy the sample in.
          if (fileTarget.Exists == false)
          {
            // The overwrite flag never replaces anything, because this branch runs only when the
            // target file is missing.
            fileSource.CopyTo(fileTarget.FullName, true);
          }
        }

        //Go through any sub folders.
        foreach (DirectoryInfo dirSource in new DirectoryInfo(strFolderSource).GetDirectories())
        {
          // A subfolder that does not exist yet in the target takes the whole-tree copy branch on
          // this recursive call.
          InstallFolder(dirSource.FullName, Path.Combine(strFolder, dirSource.Name));
        }
      }
    }
  }


  //ParseHTML is shared among all editors.
  public static class ParseHTML
  {
    //Check for <BODY>, <HTML>, <FORM>, <HEAD> in the text container.
    public static bool CheckForBadTag(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor)
    {
      // Each private check throws at its first match. So only the first tag found, in the order
      // listed, is reported and selected, and the remaining tags are not checked. The method
      // returns true only when none of them appear.
      try
      {
        CheckForBadTag(syntaxEditor, "<BODY");
        CheckForBadTag(syntaxEditor, "</BODY");
        CheckForBadTag(syntaxEditor, "<HTML");
        CheckForBadTag(syntaxEditor, "</HTML");
        CheckForBadTag(syntaxEditor, "<FORM");
        CheckForBadTag(syntaxEditor, "</FORM");
        CheckForBadTag(syntaxEditor, "<HEAD");
        CheckForBadTag(syntaxEditor, "</HEAD");
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Does the same checks as the SyntaxEditor overload, but for a plain TextBox.
    /// </summary>
    public static bool CheckForBadTag(System.Windows.Forms.TextBox txtHTML)
    {
      try
      {
        CheckForBadTag(txtHTML, "<BODY");
        CheckForBadTag(txtHTML, "</BODY");
        CheckForBadTag(txtHTML, "<HTML");
        CheckForBadTag(txtHTML, "</HTML");
        CheckForBadTag(txtHTML, "<FORM");
        CheckForBadTag(txtHTML, "</FORM");
        CheckForBadTag(txtHTML, "<HEAD");
        CheckForBadTag(txtHTML, "</HEAD");
      }
      catch
      {
        return false;
      }
      return true;
    }

    private static void CheckForBadTag(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, string strTag)
    {
      int iOffset;

      // The +1 shift makes "not found" (-1) become 0. The search ignores case, so "<body" matches
      // too, and so does any longer tag that starts with the same letters.
      iOffset = syntaxEditor.Text.IndexOf(strTag, StringComparison.OrdinalIgnoreCase) + 1;
      if (iOffset != 0)
      {
        MessageBox.Show(strTag + "> tags should not appear in your HTML", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        // Selects the tag text plus one following character. For example, in "ab<BODY>", IndexOf
        // gives 2, so iOffset is 3, StartOffset is 2 and EndOffset is 8, which covers "<BODY>".
        syntaxEditor.SelectedView.Selection.StartOffset = iOffset - 1;
        syntaxEditor.SelectedView.Selection.EndOffset = iOffset + strTag.Length;
        syntaxEditor.Focus();
        // The exception only signals a match back to the public overload, which turns it into
        // false.
        throw new Exception();
      }
    }

    private static void CheckForBadTag(System.Windows.Forms.TextBox txtHTML, string strTag)
    {
      int iOffset;

      iOffset = txtHTML.Text.IndexOf(strTag, StringComparison.OrdinalIgnoreCase) + 1;
      if (iOffset != 0)
      {
        MessageBox.Show(strTag + "> tags should not appear in your HTML", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        txtHTML.SelectionStart  = iOffset - 1;
        // The length is the tag length plus one. For "<BODY" at index 2, this selects 6 characters
        // from index 2, the same span the SyntaxEditor overload selects.
        txtHTML.SelectionLength = strTag.Length + 1;
        txtHTML.Focus();
        throw new Exception();
      }
    }
  }
}
